using Xunit;

// The program keeps its state in statics (form3.globalScope, TabPanel.tabs3, AppSettings): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
