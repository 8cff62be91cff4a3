using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("MercuryControl.Tests")]
