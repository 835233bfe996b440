// Stand-in server: the tests set up players directly in its state.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
