using Xunit;

// Windows Forms under mono's libgdiplus is not safe to drive from two test classes at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
