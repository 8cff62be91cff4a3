using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CapSure2UI.Tests")]
