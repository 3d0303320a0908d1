using System;
using Newtonsoft.Json.Linq;

namespace PdbDataModel
{
    // When applying changes, it's possible we would overwrite changes that were made offline.  If we unapply
    // those changes, we need to include them in our change report.  Minimize the size of the report by only
    // including conflicted properties.
    public class ConflictTracker
    {
        public delegate void ConflictReporter(JObject mismatchedOldValues, JObject unappliedNewValues, bool bDisallowed);

        public JObject OldValues { get; protected set; }
        public JObject NewValues { get; protected set; }

        public bool ConflictDetected
        {
            get
            {
                return m_MismatchedOldValues != null ||
                       m_UnappliedNewValues != null;
            }
        }

        public bool IsDisallowed { get; protected set; }

        public ConflictTracker(JObject oldValues, JObject newValues, ConflictReporter reporter)
        {
            OldValues = oldValues;
            NewValues = newValues;
            m_Reporter = reporter;
            IsDisallowed = false;
        }

        /// <summary>
        /// A property with a JSON null value still counts as present.
        /// </summary>
        public bool IsPropertyPresent(string propName)
        {
            return OldValues != null && OldValues[propName] != null ||
                   NewValues != null && NewValues[propName] != null;
        }

        /// <summary>
        /// Moves every remaining property to the reported sets and empties both inputs. Calling it
        /// twice adds nothing since the inputs are already empty.
        /// </summary>
        public void Disallow()
        {
            IsDisallowed = true;
            _Disallow(OldValues, ref m_MismatchedOldValues);
            _Disallow(NewValues, ref m_UnappliedNewValues);
        }

        /// Because properties are aggregated because they need to be remembered for just the duration of
        ///   SyncPackageHandler, remove properties by default or remove from both sides first.
        public void Remove(string propName, bool bIfExists = false)
        {
            _Remove(propName, OldValues, ref m_MismatchedOldValues, bIfExists);
            _Remove(propName, NewValues, ref m_UnappliedNewValues, bIfExists);
        }

        /// <summary>
        /// The reporter is invoked only on conflict or disallow, and once per call; callers should
        /// call it once.
        /// </summary>
        public void ReportConflicts()
        {
            if (IsDisallowed || ConflictDetected)
            {
                m_Reporter(m_MismatchedOldValues, m_UnappliedNewValues, IsDisallowed);
            }
        }

        protected static void _Disallow(JObject originalValues, ref JObject removedValues)
        {
            // Since we don't need these values any more, this is a cheaper way to clear them out.  And since
            //   Json.Net doesn't allow adding a property a second time.
            if (originalValues != null)
            {
                if (removedValues == null)
                {
                    removedValues = new JObject(originalValues);
                }
                else
                {
                    foreach (JProperty prop in originalValues.Properties())
                    {
                        // JObject.Add throws on a duplicate name, so a property already moved by
                        // Remove cannot still be in the original.
                        removedValues.Add(prop);
                    }
                }

                originalValues.RemoveAll();
            }
        }

        protected static void _Remove(String propName, JObject originalValues, ref JObject removedValues, bool bIfExists)
        {
            if (originalValues != null)
            {
                if (!bIfExists || originalValues[propName] != null)
                {
                    if (removedValues == null)
                    {
                        removedValues = new JObject();
                    }
                    // With bIfExists false a missing property is recorded as null, which still
                    // marks a conflict.
                    removedValues[propName] = originalValues[propName];
                    originalValues.Remove(propName);
                }
            }
        }

        protected JObject m_MismatchedOldValues; // Object of properties that did not match.
        protected JObject m_UnappliedNewValues; // Object of properties that were unapplied.
        protected ConflictReporter m_Reporter;
    }
}
