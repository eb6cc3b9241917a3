// Tests share fixed ports and the working directory (COMn links): run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
