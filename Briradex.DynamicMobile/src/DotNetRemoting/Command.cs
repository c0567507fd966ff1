using System;

namespace DotNetRemoting
{
    /// <summary>
    /// What a SyncComObject asks the other side to do.
    /// </summary>
    [Serializable]
    enum Command
    {
        None
    }
}
