using System.Runtime.CompilerServices;

// The library's example (examples/LibraryExample) opens screens that are internal to the library.
[assembly: InternalsVisibleTo("LibraryExample")]
