/*
 * Checks the released SQL scripts by parsing them with ScriptDom and replaying their table
 * definitions into a map of table to column to shape. Parse fills the {DatabaseName} placeholder
 * and fails on any parse error. Shape turns a column type and its nullability into a comparable
 * string. ReadTables folds CREATE TABLE, ALTER TABLE ADD and ALTER COLUMN statements into the map,
 * optionally on top of an earlier map. The tests compare that map with each schema's entity
 * classes, and replay each upgrade script over the previous schema's tables to require the next
 * schema's tables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using CmnDatabaseExt;
using CmnGeneral;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using PdbDataModel.Entities;
using Xunit;

namespace PdbDataModel.Tests
{
  public class ScriptTests
  {
    private static TSqlScript Parse(Stream stream)
    {
      string sql;
      using( StreamReader reader = new StreamReader(stream) )
      {
        // The placeholder is replaced so that scripts using it in a name still parse;
        // "NewDatabase" only satisfies the parser.
        sql = reader.ReadToEnd().Replace("{DatabaseName}", "NewDatabase");
      }
      // The true argument turns on quoted identifiers.
      TSqlScript script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out IList<ParseError> errors);
      Assert.True(errors.Count == 0, string.Join("; ", errors.Select(e => $"line {e.Line}: {e.Message}")));
      return script;
    }

    private static string Shape(DataTypeReference dataType, bool bNullable)
    {
      // Joins the raw tokens of the type, whitespace included, then drops spaces and upper-cases.
      // For example, "nvarchar (50)" that is not nullable gives "NVARCHAR(50) NOT NULL".
      string text = string.Concat(Enumerable.Range(dataType.FirstTokenIndex, dataType.LastTokenIndex - dataType.FirstTokenIndex + 1)
        .Select(i => dataType.ScriptTokenStream[i].Text));
      return text.Replace(" ", "").ToUpperInvariant() + (bNullable ? " NULL" : " NOT NULL");
    }

    /// <summary>
    /// Table -> column -> type and nullability, as the script's CREATE TABLE and ALTER TABLE
    /// statements leave them, applied on top of the given tables.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> ReadTables(Stream script, Dictionary<string, Dictionary<string, string>> tables = null)
    {
      // Table names compare case-insensitively, and so do column names within each table.
      tables ??= new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
      foreach( TSqlStatement statement in Parse(script).Batches.SelectMany(b => b.Statements) )
      {
        // Statements of any other kind leave the map unchanged.
        switch( statement )
        {
          case CreateTableStatement create:
            // A column counts as nullable unless it carries a NOT NULL constraint, so a column
            // with no nullability clause is recorded as nullable. Add throws if the same table is
            // created twice.
            tables.Add(create.SchemaObjectName.BaseIdentifier.Value, create.Definition.ColumnDefinitions.ToDictionary(c => c.ColumnIdentifier.Value,
              c => Shape(c.DataType, !c.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable)), StringComparer.OrdinalIgnoreCase));
            break;
          case AlterTableAddTableElementStatement add:
            foreach( ColumnDefinition c in add.Definition.ColumnDefinitions )
            {
              // The indexer throws when the table was not created earlier in this script or in the
              // given map. Add throws on a column added twice.
              tables[add.SchemaObjectName.BaseIdentifier.Value].Add(c.ColumnIdentifier.Value,
                Shape(c.DataType, !c.Constraints.OfType<NullableConstraintDefinition>().Any(n => !n.Nullable)));
            }
            break;
          case AlterTableAlterColumnStatement alter:
            Dictionary<string, string> columns = tables[alter.SchemaObjectName.BaseIdentifier.Value];
            Assert.True(columns.ContainsKey(alter.ColumnIdentifier.Value), alter.ColumnIdentifier.Value);
            // Only an explicit NOT NULL option makes the altered column non-nullable; any other
            // option, or none, records it as nullable.
            columns[alter.ColumnIdentifier.Value] = Shape(alter.DataType, alter.AlterTableAlterColumnOption != AlterTableAlterColumnOption.NotNull);
            break;
        }
      }
      return tables;
    }

    [Fact]
    public void EveryReleasedScriptParsesAsTSql()
    {
      foreach( IPdbSchema schema in PdbSchema.GetSupportedSchemas() )
      {
        Parse(schema.GetDatabaseOptionsScript());
        Parse(schema.GetNonSyncDataScript());
      }
      string[] names = EmbeddedResources.GetResourceList(null).Where(n => n.StartsWith("ReleasedScripts\\")).ToArray();
      // Exactly eight released scripts are expected, so adding or removing one means changing this
      // count.
      Assert.Equal(8, names.Length);
      foreach( string name in names )
      {
        // Each script is stored compressed and must parse into at least one batch.
        Assert.NotEmpty(Parse(EmbeddedResources.GetCompressedResource(name)).Batches);
      }
    }

    [Fact]
    public void InitializeSchemaCreatesEveryMappedColumnOfItsSchema()
    {
      // EntityList is a non-public instance property, so it is read through reflection.
      PropertyInfo entityList = typeof(PdbSchema).GetProperty("EntityList", BindingFlags.NonPublic | BindingFlags.Instance);
      IEnumerable<Type> dbSetTypes = typeof(PdbDataContext).GetProperties()
        .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
        .Select(p => p.PropertyType.GetGenericArguments()[0]);
      foreach( IPdbSchema schema in PdbSchema.GetSupportedSchemas() )
      {
        Dictionary<string, Dictionary<string, string>> tables = ReadTables(schema.GetSchemaInitializationScript());
        // Checks the schema's own entity types together with the entity types of the context's
        // DbSet properties.
        foreach( Type type in ((Type[])entityList.GetValue(schema)).Concat(dbSetTypes) )
        {
          string tableName = type.GetCustomAttribute<TableAttribute>(true).Name;
          Assert.True(tables.TryGetValue(tableName, out Dictionary<string, string> columns), $"{schema.MainSchema}: no table {tableName}");
          // Mapped columns are writable public properties without NotMapped, plus public fields of
          // the DbLargeString and DbLargeBinary types.
          string[] mapped = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite && p.GetCustomAttribute<NotMappedAttribute>() == null).Select(p => p.Name)
            .Concat(type.GetFields(BindingFlags.Public | BindingFlags.Instance)
              .Where(f => f.FieldType == typeof(DbExtensions.DbLargeString) || f.FieldType == typeof(DbExtensions.DbLargeBinary)).Select(f => f.Name))
            .ToArray();
          Assert.All(mapped, c => Assert.True(columns.ContainsKey(c), $"{schema.MainSchema}: no column {tableName}.{c}"));
          // Together with the check above, equal counts mean the script creates no column beyond
          // the mapped ones.
          Assert.Equal(mapped.Length, columns.Count);
        }
      }
    }

    [Fact]
    public void UpgradeScriptsTurnEachSchemasTablesIntoTheNextOnes()
    {
      IPdbSchema[] schemas = PdbSchema.GetSupportedSchemas();
      // Each adjacent pair of supported schemas needs exactly one upgrade script. The name, after
      // the 16-character "ReleasedScripts\" prefix, is 25 characters long, starts with UpgradeDB,
      // and holds the old schema number at characters 9 to 11 and the new one at 18 to 20.
      for( int i = 1; i < schemas.Length; ++i )
      {
        // Picked the way PerformDatabaseUpgrade reads the schema numbers from the name.
        string name = EmbeddedResources.GetResourceList(null)
          .Where(n => n.StartsWith("ReleasedScripts\\")).Select(n => n.Substring(16))
          .Single(n => n.Length == 25 && n.StartsWith("UpgradeDB") &&
            int.Parse(n.Substring(9, 3)) == schemas[i - 1].MainSchema && int.Parse(n.Substring(18, 3)) == schemas[i].MainSchema);
        // The upgrade script is replayed over the older schema's tables, so its ALTER statements
        // must find the tables and columns they change.
        var upgraded = ReadTables(EmbeddedResources.GetCompressedResource("ReleasedScripts\\" + name),
          ReadTables(schemas[i - 1].GetSchemaInitializationScript()));
        var expected = ReadTables(schemas[i].GetSchemaInitializationScript());

        // Table names and each table's column shapes are compared in sorted order, so the order of
        // statements in the scripts does not matter.
        Assert.Equal(expected.Keys.OrderBy(k => k), upgraded.Keys.OrderBy(k => k));
        foreach( var table in expected )
        {
          Assert.Equal(table.Value.OrderBy(c => c.Key), upgraded[table.Key].OrderBy(c => c.Key));
        }
      }
    }
  }
}
