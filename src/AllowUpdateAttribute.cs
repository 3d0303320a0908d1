using System;

namespace PdbDataModel
{
    // This isn't guaranteed to be bulletproof.  It's more of an aid for us, the developers.
    public class AllowUpdateAttribute : Attribute
    {
        public bool AllowUpdate { get; private set; }

        public AllowUpdateAttribute(bool bAllowUpdate = true)
        {
            AllowUpdate = bAllowUpdate;
        }
    }
}
