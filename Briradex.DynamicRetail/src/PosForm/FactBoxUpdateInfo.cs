using System;
using System.Collections.Generic;

namespace Briradex.DynamicRetail.PosForm
{
    /// <summary>
    /// Named values for a fact box: each element is a caption (or label name) with its content.
    /// </summary>
    [Serializable]
    public class FactBoxUpdateInfo
    {
        public Dictionary<string, object> Elements { get; private set; }

        public FactBoxUpdateInfo(int capacity)
        {
            this.Elements = new Dictionary<string, object>(capacity);
        }
    }
}
