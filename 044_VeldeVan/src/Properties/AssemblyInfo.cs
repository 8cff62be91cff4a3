using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("LicenceAgent.Tests")]
