/*
 * Tests equality and text reading for PackagedValue, and how ConflictTracker handles removed and
 * disallowed properties. PackagedValueTextReader reads a packaged string array as one continuous
 * text across entry boundaries. ConflictTracker passes its old and unapplied values to the
 * callback when ReportConflicts runs after a conflict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PdbDataModel;
using Xunit;

namespace PdbDataModel.Tests
{
  public class ValueAndConflictTests
  {
    [Fact]
    public void PackagedValuesCompareByTheirEntriesAndReadAcrossThem()
    {
      PackagedValue value = new PackagedValue(new JArray("ab", "cde", "f"));
      Assert.True(value.Equals((PackagedValue)new JObject { ["Type"] = "StringArray", ["Value"] = new JArray("ab", "cde", "f") }));
      Assert.False(value.Equals(new PackagedValue(new JArray("ab", "cdE", "f"))));
      Assert.False(value.Equals(new PackagedValue(new JArray("ab", "cde"))));
      // A package whose Type is not StringArray throws a plain Exception when compared.
      Assert.Throws<Exception>(() => new PackagedValue(new JObject { ["Type"] = "Other" }).Equals(new JObject { ["Type"] = "Other" }));

      PackagedValueTextReader reader = new PackagedValueTextReader(value);
      char[] buffer = new char[4];
      Assert.Equal('a', (char)reader.Peek());
      // A single read may span entries: four characters take "ab" and then "cd" from "cde".
      Assert.Equal(4, reader.Read(buffer, 0, 4));
      Assert.Equal("abcd", new string(buffer));
      Assert.Equal("ef", reader.ReadToEnd());
      Assert.Equal(-1, reader.Read());

      // Leading and inner empty entries are skipped, so Peek already sees 'a'.
      PackagedValueTextReader afterEmpty = new PackagedValueTextReader(new PackagedValue(new JArray("", "ab", "", "c")));
      Assert.Equal('a', (char)afterEmpty.Peek());
      Assert.Equal("abc", afterEmpty.ReadToEnd());
    }

    [Fact]
    public void ConflictTrackerReportsRemovedAndDisallowedValues()
    {
      var reports = new List<(JObject old, JObject unapplied, bool disallowed)>();
      JObject oldValues = new JObject { ["A"] = 1, ["B"] = 2 };
      JObject newValues = new JObject { ["A"] = 10, ["B"] = 20 };
      ConflictTracker tracker = new ConflictTracker(oldValues, newValues, (o, n, d) => reports.Add((o, n, d)));

      // Nothing has been removed yet, so no report is made.
      tracker.ReportConflicts();
      Assert.Empty(reports);

      tracker.Remove("A");
      Assert.True(tracker.ConflictDetected);
      Assert.False(tracker.IsPropertyPresent("A"));
      tracker.ReportConflicts();
      Assert.Equal(1, (int)reports[0].old["A"]);
      Assert.Equal(10, (int)reports[0].unapplied["A"]);
      Assert.False(reports[0].disallowed);

      tracker.Remove("C", bIfExists: true);
      // With bIfExists, a name that is not present is skipped, so nothing about C appears in the
      // old values.
      Assert.Null(reports[0].old["C"]);

      tracker.Disallow();
      tracker.ReportConflicts();
      Assert.True(reports[1].disallowed);
      // After Disallow and the report, unapplied holds both A and B in their original order, and
      // the caller's oldValues object is left empty.
      Assert.Equal(new[] { "A", "B" }, reports[1].unapplied.Properties().Select(p => p.Name));
      Assert.Empty(oldValues.Properties());
    }

    [Fact]
    public void InsertTrackerRecordsOnlyNewValues()
    {
      JObject unapplied = null;
      ConflictTracker tracker = new ConflictTracker(null, new JObject { ["A"] = 1 }, (o, n, d) => { Assert.Null(o); unapplied = n; });
      // An insert has no old values, so removing Z records it in unapplied as a JSON null.
      tracker.Remove("Z");
      tracker.ReportConflicts();
      Assert.True(unapplied.ContainsKey("Z"));
      Assert.Equal(JTokenType.Null, unapplied["Z"].Type);
    }
  }
}
