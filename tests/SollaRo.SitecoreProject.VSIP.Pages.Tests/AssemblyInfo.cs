using Xunit;

// The pages are Windows Forms controls of one UI thread, and the package's settings and caches are static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
