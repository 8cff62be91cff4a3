using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CameraControl.Tests")]
