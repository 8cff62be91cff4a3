using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("HubClients.Tests")]
