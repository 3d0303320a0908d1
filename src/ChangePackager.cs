/*
 * Collects changes into table-specific change-sets and packs them into a JSON-backed package for a
 * sync. A caller opens a set with OpenChangeSet, adds Change objects with AddChange, and closes it
 * with CloseChangeSet, repeating as needed. MakePackage then hands every closed set over in one
 * Package and resets the collector. Package, ChangeSet and Change each wrap a JObject and convert
 * implicitly to and from it, so their properties read and write JSON keys directly; ChangeSetArray
 * and ChangeArray wrap a JArray the same way. EstimatedSize is a rough character count that grows
 * as changes and sets are added.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PdbDataModel;
using System;
using System.Linq;

namespace PdbDataModel
{
/// <summary>
/// Holds one open change-set at a time in m_ActiveChange and m_ChangeSet, while closed sets
/// accumulate in m_Changes until MakePackage takes them.
/// </summary>
public class ChangePackager
{
    public int ChangeCount
    {
        get
        {
            // Counts only closed, non-empty sets, since an open set joins m_Changes only in
            // CloseChangeSet; zero right after a package is made.
            return (m_Changes == null)
                       ? 0
                       : m_Changes.Count;
        }
    }

    /// <summary>
    /// Rough size: 100 per closed set plus, for each added change, the characters GetObjectSize
    /// counts in its key, old and new values. Changes in a set that is never closed are counted as
    /// well. MakePackage resets it to zero.
    /// </summary>
    public int EstimatedSize { get; protected set; }

    /// <summary>
    /// When false, change indexes are removed from both sets and changes, so they are absent from
    /// the package JSON.
    /// </summary>
    public bool RecordChangeIndex { get; set; }

    public ChangePackager()
    {
        EstimatedSize = 0;
        RecordChangeIndex = false;
    }

    /// <summary>
    /// Makes the next MakePackage call build a package even with no closed sets; the flag clears
    /// once that package is built.
    /// </summary>
    public void ForcePackageCreation()
    {
        m_bForcePackageCreation = true;
    }

    /// <summary>
    /// Returns null when no set was closed and creation wasn't forced. Otherwise it builds the
    /// package, then detaches the collected sets and zeroes EstimatedSize so collection starts
    /// over. An open, still-unclosed set is not touched and remains usable after the call.
    /// </summary>
    public Package MakePackage(int? dbSchema, int? syncSchema, int? procSchema, String description, Guid sourceDatabaseID,
        Guid? packageID=null, bool bReverse=false)
    {
        Package package = new Package();
        if (m_bForcePackageCreation || ChangeCount > 0)
        {
            // A new GUID is generated only when the caller supplies none.
            if (!packageID.HasValue)
            {
                packageID = Guid.NewGuid();
            }

            // With bReverse the sets are reordered last to first, so A, B, C become C, B, A; a
            // single set needs no work.
            if (bReverse && m_Changes != null)
            {
                if (m_Changes.Count > 1)
                {
                    ChangeSetArray reversedSets = new ChangeSetArray();
                    // Reverse the order.
                    for (Int32 i = m_Changes.Count - 1; i >= 0; --i)
                    {
                        reversedSets.Add(m_Changes[i]);
                    }
                    m_Changes = reversedSets; // Permanently reverse
                }
            }

            package.PackageID = packageID.Value;
            package.DbSchema = dbSchema; // Only used for some change-sets.
            package.SyncSchema = syncSchema;
            package.ProcSchema = procSchema; // Only used for some change-sets.
            package.Description = description ?? "";
            package.SourceDatabaseID = sourceDatabaseID;
            package.Changes = m_Changes ?? new ChangeSetArray();
            package.EstimatedSize = EstimatedSize;

            // The package keeps this array; dropping the reference makes OpenChangeSet start a new
            // one, so later changes don't land in the package just built.
            m_Changes = null;
            m_bForcePackageCreation = false; // Reset this.

            EstimatedSize = 0;
        }
        else
        {
            package = null;
        }

        return package;
    }

    /// Change-sets must be opened and closed so we know which table a change-set is associated with.  We also
    /// use them to package our Changes.
    public int OpenChangeSet(PdbDataContext.TABLE_ID eTableID, CHANGE_TYPE eChangeType, DateTime modTime,
        int changeIndex = -1)
    {
        // Created lazily so that a new packager, or one that was just packaged, starts with an
        // empty collection.
        if (m_Changes == null)
        {
            m_Changes = new ChangeSetArray();
        }
        // A new set is made only after CloseChangeSet has moved a non-empty one into m_Changes; if
        // the previous set stayed empty, it is reused here and its fields are overwritten below.
        if (m_ActiveChange == null)
        {
            m_ActiveChange = new ChangeSet();

            m_ChangeSet = new ChangeArray();
            // Storing the ChangeArray puts its underlying JArray into the set's JSON, so later Add
            // calls on m_ChangeSet appear in the set without further copying.
            m_ActiveChange.Changes = m_ChangeSet;
        }

        m_ActiveChange.TableID = eTableID;
        m_ActiveChange.ChangeType = eChangeType;
        m_ActiveChange.ModTime = modTime;
        // Stored before the default below is applied, so -1 leaves the set with no index; the
        // ChangeIndex setter removes the key for null and for negative values.
        m_ActiveChange.ChangeIndex = RecordChangeIndex ? (int?)changeIndex : null;

        // The returned index defaults to the position this set will take in m_Changes once it is
        // closed: with two sets already closed, passing -1 returns 2.
        if (changeIndex < 0) {
            changeIndex = m_Changes.Count;
        }
        return changeIndex;
    }

    /// <summary>
    /// Requires an earlier OpenChangeSet, which creates m_ChangeSet. An empty set is not added and
    /// stays active, so empty sets never reach a package.
    /// </summary>
    public void CloseChangeSet()
    {
        if (m_ChangeSet.Count > 0)
        {
            m_Changes.Add(m_ActiveChange);
            // Flat per-set overhead added to the size estimate.
            EstimatedSize += 100;

            // Setting this to null will cause a new one to be opened at the next change,
            //   leaving active one for outside consumption.
            m_ActiveChange = null;
            m_ChangeSet = null;
        }
    }

    /// <summary>
    /// The number of changes already in the open set, which is the position the next AddChange will
    /// take; requires an open set.
    /// </summary>
    public int GetNextChangeIndex()
    {
        return m_ChangeSet.Count;
    }

    /// <summary>
    /// Builds a standalone Change. A negative changeIndex leaves the key out, because the
    /// Change.ChangeIndex setter drops values below zero.
    /// </summary>
    public static Change CreateChangeObject(JObject key, JObject oldValues, JObject newValues, int changeIndex = -1,
        bool? bDisallowed = default(bool?))
    {
        Change change = new Change();
        change.Key = key;
        change.Old = oldValues;
        change.New = newValues;
        change.ChangeIndex = changeIndex;

        // Only an explicit true or false is written, so an unspecified value leaves no Disallowed
        // key in the JSON.
        if (bDisallowed != null)
        {
            change.Disallowed = bDisallowed;
        }

        return change;
    }

    /// You can pass any JObject as oldValues or newValues.  Rows have table/column ids or names; properties need be only a name/value pairs.
    public void AddChange(Change change)
    {
        // Setting null removes the key, so a caller-supplied index is dropped unless indexes are
        // being recorded.
        if (!RecordChangeIndex)
        {
            change.ChangeIndex = null;
        }
        // Requires an open set from OpenChangeSet; the change is appended to that set's JSON
        // array.
        m_ChangeSet.Add(change);
        // A missing key, old or new value adds nothing to the estimate.
        EstimatedSize += GetObjectSize(change.Key) + GetObjectSize(change.Old) + GetObjectSize(change.New);
    }

    /// <summary>
    /// Convenience overload: builds the Change with CreateChangeObject, then follows the same path
    /// as AddChange(Change).
    /// </summary>
    public void AddChange(JObject key, JObject oldValues, JObject newValues, int changeIndex = -1, bool? bDisallowed = default(bool?))
    {
        Change change = CreateChangeObject(key, oldValues, newValues, changeIndex, bDisallowed);
        AddChange(change);
    }

    /// <summary>
    /// Counts characters, not bytes: it adds property names and the text of every scalar, recursing
    /// through objects and arrays, with no allowance for braces, quotes or separators. An object
    /// with Id 7 and Qty 15 gives 2 + 1 + 3 + 2 = 8.
    /// </summary>
    protected static int GetObjectSize(JToken jToken)
    {
        if (jToken == null)
        {
            return 0;
        }

        if (jToken is JObject)
        {
            int iSize = 0;
            foreach (KeyValuePair<string, JToken> kvp in jToken as JObject)
            {
                iSize += kvp.Key.Length;
                iSize += GetObjectSize(kvp.Value);
            }
            return iSize;
        }

        if (jToken is JArray)
        {
            int iSize = 0;
            foreach (JToken token in jToken as JArray)
            {
                iSize += GetObjectSize(token);
            }
            return iSize;
        }

        // A scalar is measured by its string form, so the integer 1234 counts as 4.
        return jToken.ToString().Length;
    }

    // A package of changes to be sent with a sync, if needed.
    public class Package
    {
        public Package()
        {
            m_Obj = new JObject();
        }

        /// <summary>
        /// Keeps a reference to the given object rather than copying it, so writes through the
        /// Package change that JObject.
        /// </summary>
        public Package(JObject obj)
        {
            m_Obj = obj;
        }

        /// <summary>
        /// Unwraps to the same JObject that the Package writes to.
        /// </summary>
        public static implicit operator JObject(Package package)
        {
            return package.AsObject;
        }

        public static implicit operator Package(JObject obj)
        {
            return new Package(obj);
        }

        public override string ToString()
        {
            return String.Format("Package {0} ({1})", PackageID, Description);
        }

        public long? ApplyOrder
        {
            get
            {
                JToken tok = this.AsObject["ApplyOrder"];
                return tok == null ? default(long?) : tok.ToObject<long?>();
            }
            set
            {
                // Null removes the key, so a package without ApplyOrder reads back null.
                if (value.HasValue)
                {
                    this.AsObject["ApplyOrder"] = JToken.FromObject(value.Value);
                }
                else
                {
                    this.AsObject.Remove("ApplyOrder");
                }
            }
        }
        /// <summary>
        /// This is only a valid GUID for packages of changes made locally in this database. An empty GUID is
        /// possible as a temporary state until the back script can execute.
        /// </summary>
        public Guid PackageID
        {
            // Reads the key with no fallback, so PackageID must be set before it is read.
            get { return this.AsObject["PackageID"].ToObject<Guid>(); }
            set { this.AsObject["PackageID"] = JToken.FromObject(value); }
        }

        public int? DbSchema
        {
            get
            {
                JToken tok = this.AsObject["DbSchema"];
                return tok == null ? default(int?) : tok.ToObject<int?>();
            }
            set
            {
                // Null, zero and negative schema numbers are all stored as an absent key, so
                // setting DbSchema to 0 reads back null.
                if (value.HasValue && value.Value > 0)
                {
                    this.AsObject["DbSchema"] = JToken.FromObject(value.Value);
                }
                else
                {
                    this.AsObject.Remove("DbSchema");
                }
            }
        }

        public int? SyncSchema
        {
            get
            {
                JToken tok = this.AsObject["SyncSchema"];
                return tok == null ? default(int?) : tok.ToObject<int?>();
            }
            set
            {
                // Same rule as DbSchema: values of 0 or less remove the key.
                if (value.HasValue && value.Value > 0)
                {
                    this.AsObject["SyncSchema"] = JToken.FromObject(value.Value);
                }
                else
                {
                    this.AsObject.Remove("SyncSchema");
                }
            }
        }

        public int? ProcSchema
        {
            get
            {
                JToken tok = this.AsObject["ProcSchema"];
                return tok == null ? default(int?) : tok.ToObject<int?>();
            }
            set
            {
                // Same rule as DbSchema: values of 0 or less remove the key.
                if (value.HasValue && value.Value > 0)
                {
                    this.AsObject["ProcSchema"] = JToken.FromObject(value.Value);
                }
                else
                {
                    this.AsObject.Remove("ProcSchema");
                }
            }
        }

        /// Just a description of the update.
        public String Description
        {
            // Reads the key with no fallback; MakePackage always sets it, using an empty string
            // when the description is null.
            get { return this.AsObject["Description"].ToObject<String>(); }
            set { this.AsObject["Description"] = JToken.FromObject(value); }
        }

        public Guid SourceDatabaseID
        {
            get { return this.AsObject["SourceDatabaseID"].ToObject<Guid>(); }
            set { this.AsObject["SourceDatabaseID"] = JToken.FromObject(value); }
        }

        public string CustomScript
        {
            get
            {
                var jToken = this.AsObject["CustomScript"];
                return jToken != null ? jToken.ToObject<string>() : null;
            }
            // Unlike the schema properties, null is written as an explicit JSON null instead of
            // removing the key, and the getter returns null for it.
            set { this.AsObject["CustomScript"] = value != null ? JToken.FromObject(value) : JValue.CreateNull(); }
        }

        public ChangeSetArray Changes
        {
            // Wraps the JArray stored in the package, so edits through the wrapper change the
            // package JSON. When no Changes key exists, the wrapper holds no array and makes a
            // separate one on first use.
            get { return (JArray)this.AsObject["Changes"]; }
            set { this.AsObject["Changes"] = (JArray)value; }
        }

        /// Force creation of m_obj if necessary.
        private JObject AsObject
        {
            get
            {
                // Plain old initialization avoiding the use of properties ourselves.
                if (m_Obj == null)
                {
                    // Covers a wrapper built over a null JObject, as the implicit conversion from
                    // null produces.
                    m_Obj = new JObject();
                }
                return m_Obj;
            }
            set { m_Obj = value; }
        }
        /// Not part of the core data, just cached during object construction.
        public int EstimatedSize { get; set; }

        /// The JSON object that represents the object.
        private JObject m_Obj;
    } // Package

    // This class represents a set of changes in a single table.
    public class ChangeSet
    {
        public ChangeSet()
        {
            m_Obj = new JObject();
        }

        public ChangeSet(JObject obj)
        {
            // Keeps a reference to the given object, so the wrapper and the JObject stay in step.
            m_Obj = obj;
        }

        public static implicit operator JObject(ChangeSet changeSet)
        {
            return changeSet.AsObject;
        }

        public static implicit operator ChangeSet(JObject obj)
        {
            return new ChangeSet(obj);
        }

        public override string ToString()
        {
            return this.AsObject.ToString();
        }

        public PdbDataContext.TABLE_ID TableID
        {
            get { return this.AsObject["TableID"].ToObject<PdbDataContext.TABLE_ID>(); }
            // Enums are stored as their integer values and turned back into the enum type on read.
            set { this.AsObject["TableID"] = JToken.FromObject((int)value); }
        }

        public CHANGE_TYPE ChangeType
        {
            get { return this.AsObject["ChangeType"].ToObject<CHANGE_TYPE>(); }
            set { this.AsObject["ChangeType"] = JToken.FromObject((int)value); }
        }

        public DateTime ModTime
        {
            get { return this.AsObject["ModTime"].ToObject<DateTime>(); }
            set { this.AsObject["ModTime"] = JToken.FromObject(value); }
        }

        public int? ChangeIndex
        {
            get
            {
                JToken tok = this.AsObject["ChangeIndex"];
                return tok == null ? default(int?) : tok.ToObject<int?>();
            }
            set
            {
                // Null or negative values remove the key. OpenChangeSet relies on this to leave
                // indexes out when RecordChangeIndex is false or the index is -1.
                if (value.HasValue && value.Value >= 0)
                {
                    this.AsObject["ChangeIndex"] = JToken.FromObject(value.Value);
                }
                else
                {
                    this.AsObject.Remove("ChangeIndex");
                }
            }
        }

        public ChangeArray Changes
        {
            // Wraps the set's own changes array, the one OpenChangeSet assigns and AddChange
            // appends to.
            get { return (JArray)this.AsObject["Changes"]; }
            set { this.AsObject["Changes"] = (JArray)value; }
        }

        /// Force creation of m_obj if necessary.
        private JObject AsObject
        {
            get
            {
                // Plain old initialization avoiding the use of properties ourselves.
                if (m_Obj == null)
                {
                    m_Obj = new JObject();
                }
                return m_Obj;
            }
            set { m_Obj = value; }
        }
        /// The JSON object that represents the object.
        private JObject m_Obj;
    } // ChangeSet

    /// One individual change, either a single insertion, update or deletion.
    public class Change
    {
        public Change()
        {
            m_Obj = new JObject();
        }

        public Change(JObject obj)
        {
            m_Obj = obj;
        }

        public static implicit operator JObject(Change change)
        {
            return change.AsObject;
        }

        public static implicit operator Change(JObject obj)
        {
            return new Change(obj);
        }

        public override string ToString()
        {
            return this.AsObject.ToString();
        }

        // This is the property that uniquely identifies a member of the table
        public JObject Key
        {
            get { return (JObject)this.AsObject["Key"]; }
            // Identifies the row or item that the change applies to, as a JSON object.
            set { this.AsObject["Key"] = (JObject)value; }
        }

        // These properties can be null for new or deleted objects, but at least one of them must be present.
        public JObject Old
        {
            get
            {
                // A key stored as JSON null and a missing key both read back as null.
                var jToken = this.AsObject["Old"];
                if (jToken != null && jToken.Type == JTokenType.Null)
                {
                    jToken = null;
                }
                return jToken != null ? (JObject)jToken : null;
            }
            // Stores whatever JObject is given, including null; the getter above maps that back to
            // null.
            set { this.AsObject["Old"] = value; }
        }
        public JObject New
        {
            get
            {
                // Same null handling as Old.
                var jToken = this.AsObject["New"];
                if (jToken != null && jToken.Type == JTokenType.Null)
                {
                    jToken = null;
                }
                return jToken != null ? (JObject)jToken : null;
            }
            set { this.AsObject["New"] = value; }
        }

        public int? ChangeIndex
        {
            get
            {
                JToken tok = this.AsObject["ChangeIndex"];
                return tok == null ? default(int?) : tok.ToObject<int?>();
            }
            set
            {
                // Null or negative values remove the key, so CreateChangeObject's default of -1
                // leaves no ChangeIndex in the JSON.
                if (value.HasValue && value.Value >= 0)
                {
                    this.AsObject["ChangeIndex"] = JToken.FromObject(value.Value);
                }
                else
                {
                    this.AsObject.Remove("ChangeIndex");
                }
            }
        }

        public bool? Disallowed
        {
            get
            {
                JToken tok = this.AsObject["Disallowed"];
                return tok == null ? default(bool?) : tok.ToObject<bool?>();
            }
            set
            {
                // Null removes the key instead of writing false, so three states are possible:
                // absent, true or false.
                if (value.HasValue)
                {
                    this.AsObject["Disallowed"] = JToken.FromObject(value.Value);
                }
                else
                {
                    this.AsObject.Remove("Disallowed");
                }
            }
        }

        /// Force creation of m_obj if necessary.
        private JObject AsObject
        {
            get
            {
                // Plain old initialization avoiding the use of properties ourselves.
                if (m_Obj == null)
                {
                    m_Obj = new JObject();
                }
                return m_Obj;
            }
            set { m_Obj = value; }
        }

        /// The JSON object that represents the object.
        private JObject m_Obj;
    } // Change

    // Wrap JArray to return a ChangeSet from indexer and to accept a ChangeSet in Add().
    public class ChangeSetArray : IEnumerable<ChangeSet>
    {
        public static implicit operator JArray(ChangeSetArray changeSetArray)
        {
            return changeSetArray.AsArray;
        }

        public static implicit operator ChangeSetArray(JArray jArray)
        {
            // Wraps the JArray without copying it.
            return new ChangeSetArray(jArray);
        }

        public override string ToString()
        {
            return this.AsArray.ToString();
        }

        public int Count
        {
            get { return this.AsArray.Count; }
        }

        public ChangeSet this[int i]
        {
            // Each read wraps the stored element in a new ChangeSet over the same JObject, so
            // property writes through it change the array. Every element must be a JSON object for
            // the cast to succeed.
            get { return (ChangeSet)(JObject)this.AsArray[i]; }
            set { this.AsArray[i] = (JObject)value; }
        }

        public ChangeSetArray()
        {
            m_Array = new JArray();
        }

        public ChangeSetArray(JArray jArray)
        {
            m_Array = jArray;
        }

        public void Add(ChangeSet change)
        {
            m_Array.Add((JObject)change);
        }

        public IEnumerator<ChangeSet> GetEnumerator()
        {
            // Each element is wrapped in a new ChangeSet that shares that element's JObject.
            return (from obj in this.AsArray select new ChangeSet((JObject)obj)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// Force creation of m_array if necessary
        private JArray AsArray
        {
            get
            {
                // Plain old initialization avoiding the use of properties ourselves.
                if (m_Array == null)
                {
                    m_Array = new JArray();
                }
                return m_Array;
            }
            set { m_Array = value; }
        }

        /// The JSON object that represents the object.
        private JArray m_Array;
    }

    // Wrap JArray to return a Change from indexer and to accept a Change in Add().
    public class ChangeArray : IEnumerable<Change>
    {
        public static implicit operator JArray(ChangeArray changeArray)
        {
            return changeArray.AsArray;
        }

        public static implicit operator ChangeArray(JArray jArray)
        {
            return new ChangeArray(jArray);
        }

        public override string ToString()
        {
            return this.AsArray.ToString();
        }

        public int Count
        {
            get { return this.AsArray.Count; }
        }

        public Change this[int i]
        {
            // Same wrapping as ChangeSetArray: each element is cast to JObject, so every entry
            // must be an object.
            get { return (Change)(JObject)this.AsArray[i]; }
            set { this.AsArray[i] = (JObject)value; }
        }

        public ChangeArray()
        {
            m_Array = new JArray();
        }

        public ChangeArray(JArray jArray)
        {
            m_Array = jArray;
        }

        public void Add(Change change)
        {
            // Goes through AsArray, so a wrapper built over a null JArray creates its array on the
            // first Add.
            this.AsArray.Add((JObject)change);
        }

        public IEnumerator<Change> GetEnumerator()
        {
            // Each element is wrapped in a new Change that shares that element's JObject.
            return (from obj in this.AsArray select new Change((JObject)obj)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// Force creation of m_array if necessary
        private JArray AsArray
        {
            get
            {
                // Plain old initialization avoiding the use of properties ourselves.
                if (m_Array == null)
                {
                    m_Array = new JArray();
                }
                return m_Array;
            }
            set { m_Array = value; }
        }

        /// The JSON object that represets the object.
        private JArray m_Array;
    }

    /// <summary>
    /// The set currently being filled. It is non-null from OpenChangeSet until a non-empty set is
    /// closed.
    /// </summary>
    protected ChangeSet m_ActiveChange;
    /// <summary>
    /// Closed sets waiting for MakePackage; null again after each package is built.
    /// </summary>
    protected ChangeSetArray m_Changes;
    /// <summary>
    /// The changes array of m_ActiveChange, kept separately so AddChange and GetNextChangeIndex can
    /// reach it directly.
    /// </summary>
    protected ChangeArray m_ChangeSet;
    /// <summary>
    /// Set by ForcePackageCreation and cleared when MakePackage builds a package.
    /// </summary>
    protected bool m_bForcePackageCreation;
}
}
