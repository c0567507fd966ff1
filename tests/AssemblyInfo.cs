// The tests show dialogs and forms on one display: one collection at a time, so that a timer
// answering a dialog finds its own.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
