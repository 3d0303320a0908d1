/*
 * Generates, through the shared ProcBase, the SQL Server objects that carry per-connection logging
 * context and progress reports: log4net level constants, a progress-reporting procedure,
 * byte-level accessors and the context get and set procedures. DeclareAll hands every declaration
 * to ProcBase.DeclareItems with one create flag. Each Declare method always registers its object
 * name from its own MethodBase. It runs the CREATE text only when the flag is true. The context
 * procedures keep an 89-byte block in CONTEXT_INFO, built from the StuffBinary, Get and Set
 * routines.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;

namespace PdbDataModel.StoredProcedures
{
  public class EventLogging
  {
    /// <summary>
    /// Stored at offset 0 of the context block. It marks the block as one this code wrote; any
    /// other leading value is treated as no context.
    /// </summary>
    private const int MAGIC_NUMBER = 0x12345678;

    /// <summary>
    /// Shared by every Declare method to register names and run the generated definitions.
    /// </summary>
    protected CmnDatabaseExt.ProcBase m_Base;

    public EventLogging( CmnDatabaseExt.ProcBase procBase )
    {
      m_Base = procBase;
    }

    public void DeclareAll( bool bCreate )
    {
      // Each helper sits ahead of the routines whose SQL uses it: StuffBinary before the setters,
      // GetInt before GetString, and every accessor before the two context procedures.
      Action<bool>[] decl =
      {
        _bCreate => DeclareConstants( _bCreate ),        
                                                  
        _bCreate => DeclareReportProgress( _bCreate ),
        
        _bCreate => DeclareStuffBinary( _bCreate ),
        _bCreate => DeclareGetBool( _bCreate ),
        _bCreate => DeclareGetInt( _bCreate ),
        _bCreate => DeclareGetString( _bCreate ),

        _bCreate => DeclareSetBool( _bCreate ),
        _bCreate => DeclareSetInt( _bCreate ),
        _bCreate => DeclareSetString( _bCreate ),
        
        _bCreate => DeclareGetSqlContext( _bCreate ),
        _bCreate => DeclareSetSqlContext( _bCreate ),
      };

      m_Base.DeclareItems( bCreate, decl );
    }

    public void DeclareConstants( bool bCreate )
    {
      // Publishes log4net's numeric level values as named constants, so a logging level kept in
      // the context can be compared with the same numbers the .NET side uses.
      m_Base.DeclareConstant( bCreate, "FATAL_LEVEL", log4net.Core.Level.Fatal.Value  );
      m_Base.DeclareConstant( bCreate, "ERROR_LEVEL", log4net.Core.Level.Error.Value  );
      m_Base.DeclareConstant( bCreate, "WARN_LEVEL", log4net.Core.Level.Warn.Value  );
      m_Base.DeclareConstant( bCreate, "INFO_LEVEL", log4net.Core.Level.Info.Value  );
      m_Base.DeclareConstant( bCreate, "DEBUG_LEVEL", log4net.Core.Level.Debug.Value  );
    }

    public void DeclareReportProgress( bool bCreate )
    {
      // The name is declared even when bCreate is false; only the CREATE statement is skipped.
      string strName = m_Base.DeclareProcName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // Each parameter left NULL is omitted from the XML. A child element is first inserted with
        // placeholder text, because replace value of text()[1] needs an existing text node. An
        // empty element would have none to replace. The verbatim string's doubled quotes reach SQL
        // as single double-quote characters.
        string strDefn = @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @completedOperations BIGINT = NULL,
  @totalOperations BIGINT = NULL,
  @taskDescription NVARCHAR(MAX) = NULL

) AS
BEGIN
  SET NOCOUNT ON;

  DECLARE @statusXML XML = N'<Progress></Progress>';

  IF( @totalOperations IS NOT NULL )
  BEGIN
    SET @statusXML.modify(N'insert <TotalOperations>0</TotalOperations> into (/Progress[1])');
    SET @statusXML.modify(N'replace value of (/Progress/TotalOperations/text())[1] with sql:variable(""@totalOperations"")');
  END;

  IF( @completedOperations IS NOT NULL )
  BEGIN
    SET @statusXML.modify(N'insert <CompletedOperations>0</CompletedOperations> into (/Progress[1])');
    SET @statusXML.modify(N'replace value of (/Progress/CompletedOperations/text())[1] with sql:variable(""@completedOperations"")');
  END;

  IF( @taskDescription IS NOT NULL )
  BEGIN
    SET @statusXML.modify(N'insert <TaskDescription>""</TaskDescription> into (/Progress[1])');
    SET @statusXML.modify(N'replace value of (/Progress/TaskDescription/text())[1] with sql:variable(""@taskDescription"")');
  END;

  EXEC [dbo].[{UpdateTaskStatus}] @statusXML;
END;
";

        // Only DeclareName is supplied in the anonymous object passed with this text.
        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareStuffBinary( bool bCreate )
    {
      string strName = m_Base.DeclareFuncName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // Overwrites numBytes bytes at a 0-based offset, and SUBSTRING adds 1 for its 1-based
        // start. With 89 bytes, offset 36 and numBytes 4, tailBytes is 49. Bytes 1-36 are kept,
        // then the replacement, then bytes 41-89. On an empty block with offset 0 and numBytes 4,
        // tailBytes is -4, so the result is the replacement alone. The block may grow but never
        // has a gap.
        string strDefn =
          @"
CREATE FUNCTION [dbo].[{DeclareName}](

  @data VARBINARY(MAX),
  @offset INT,
  @numBytes INT,
  @replacementData VARBINARY(MAX)

)
RETURNS VARBINARY(MAX) AS
BEGIN
  DECLARE @tailBytes INT;

  --
  -- We must have all data that appears before the field being set
  --
  IF( DATALENGTH(@data) < @offset ) EXEC [dbo].[{ThrowError}] N'Cannot set data beyond the end of the block!';

  SET @tailBytes = (DATALENGTH(@data) - @offset - @numBytes);
  IF( @tailBytes <= 0 ) SET @data = SUBSTRING(@data, 1, @offset) + @replacementData;
  ELSE SET @data = SUBSTRING(@data, 1, @offset) + @replacementData + SUBSTRING(@data, 1 + @offset + @numBytes, @tailBytes);

  RETURN @data;
END;
"        ;

        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareGetBool( bool bCreate )
    {
      string strName = m_Base.DeclareFuncName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // Reads one byte at the offset. Any nonzero byte gives 1, so a value written by SetBool
        // reads back unchanged.
        string strDefn =
          @"
CREATE FUNCTION [dbo].[{DeclareName}](

  @contextData VARBINARY(MAX),
  @offset INT

)
RETURNS BIT AS
BEGIN
  DECLARE @byteValue TINYINT;
  DECLARE @value BIT;

  SET @byteValue = CAST(SUBSTRING(@contextData, 1 + @offset, 1) AS TINYINT);

  IF( @byteValue <> 0 ) SET @value = 1;
  ELSE SET @value = 0;

  RETURN @value;
END;
"        ;

        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareGetInt( bool bCreate )
    {
      string strName = m_Base.DeclareFuncName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // Reads four bytes at the offset with the same CAST byte order that SetInt writes, so the
        // two round-trip exactly.
        string strDefn =
          @"
CREATE FUNCTION [dbo].[{DeclareName}](

  @contextData VARBINARY(MAX),
  @offset INT

)
RETURNS INT AS
BEGIN
  DECLARE @value INT;

  SET @value = CAST(SUBSTRING(@contextData, 1 + @offset, 4) AS INT);

  RETURN @value;
END;
"        ;

        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareGetString( bool bCreate )
    {
      string strName = m_Base.DeclareFuncName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // The field starts with a 4-byte count from GetInt, followed by that many bytes of
        // NVARCHAR data. A count whose total would pass maxBytes raises an error rather than
        // reading into the next field. For example, ThreadName at offset 4 with maxBytes 32 allows
        // up to 28 string bytes.
        string strDefn =
          @"
CREATE FUNCTION [dbo].[{DeclareName}](

  @contextData VARBINARY(MAX),
  @offset INT,
  @maxBytes INT

)
RETURNS NVARCHAR(MAX) AS
BEGIN
  DECLARE @byteCount INT;
  DECLARE @value NVARCHAR(MAX);

  SET @byteCount = [dbo].[{GetInt}](@contextData, @offset);
  IF( (4 + @byteCount) > @maxBytes ) EXEC [dbo].[{ThrowError}] N'Invalid byte count!';

  SET @value = CAST(SUBSTRING(@contextData, 1 + @offset + 4, @byteCount) AS NVARCHAR(MAX));

  RETURN @value;
END;
"        ;

        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareSetBool( bool bCreate )
    {
      string strName = m_Base.DeclareProcName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // The output parameter is the whole block. The caller passes it in and gets it back with
        // one byte replaced.
        string strDefn =
          @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @contextData VARBINARY(MAX) OUTPUT,
  @offset INT,
  @value BIT

) AS
BEGIN
  SET NOCOUNT ON;

  SET @contextData = [dbo].[{StuffBinary}](@contextData, @offset, 1, CAST(CAST(@value AS TINYINT) AS VARBINARY(MAX)));
END;
"        ;

        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareSetInt( bool bCreate )
    {
      string strName = m_Base.DeclareProcName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // Always replaces exactly four bytes, matching the width GetInt reads.
        string strDefn =
          @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @contextData VARBINARY(MAX) OUTPUT,
  @offset INT,
  @value INT

) AS
BEGIN
  SET NOCOUNT ON;

  SET @contextData = [dbo].[{StuffBinary}](@contextData, @offset, 4, CAST(@value AS VARBINARY(MAX)));
END;
"        ;

        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareSetString( bool bCreate )
    {
      string strName = m_Base.DeclareProcName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // The field is written at its full width so a shorter string wipes out the tail of a
        // longer earlier one. For "abc", DATALENGTH is 6, plus a 4-byte count makes 10, and 11
        // NCHAR(0) add the 22 bytes that reach 32. Anything past maxBytes raises an error, so
        // ThreadName takes at most 14 characters and UserGUID at most 22.
        string strDefn =
          @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @contextData VARBINARY(MAX) OUTPUT,
  @offset INT,
  @maxBytes INT,
  @value NVARCHAR(MAX)

) AS
BEGIN
  SET NOCOUNT ON;

  DECLARE @numBytes INT;
  SET @numBytes = DATALENGTH(@value);

  DECLARE @binaryValue VARBINARY(MAX);
  SET @binaryValue = CAST(@numBytes AS VARBINARY(MAX)) + CAST(@value AS VARBINARY(MAX));

  --
  -- We may need to pad the data to ensure that the result covers the entire field
  --
  IF( DATALENGTH(@binaryValue) < @maxBytes )
  BEGIN
    SET @binaryValue = @binaryValue + CAST(REPLICATE(NCHAR(0), (@maxBytes - DATALENGTH(@binaryValue)) / 2) AS VARBINARY(MAX));
  END;

  IF( DATALENGTH(@binaryValue) > @maxBytes ) EXEC [dbo].[{ThrowError}] N'String is too long!';

  SET @contextData = [dbo].[{StuffBinary}](@contextData, @offset, DATALENGTH(@binaryValue), @binaryValue);
END;
"        ;

        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName } );
      }

      return;
    }

    public void DeclareGetSqlContext( bool bCreate )
    {
      string strName = m_Base.DeclareProcName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // An output is filled only when the caller passes it in non-NULL, so a caller asks for a
        // field by sending any non-NULL value. When CONTEXT_INFO is unset or lacks MAGIC_NUMBER at
        // offset 0, all four outputs come back NULL.
        string strDefn =
          @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @threadName NVARCHAR(MAX) = NULL OUTPUT,
  @loggingLevel INT = NULL OUTPUT,
  @userGUID NVARCHAR(MAX) = NULL OUTPUT,
  @bTrackChanges BIT = NULL OUTPUT

) AS
BEGIN
  SET NOCOUNT ON;

  --
  -- The context variables are stored in a binary block as follows:
  --   Name                     Type          Offset    Size
  --   MagicNumber              INT           0         4
  --   ThreadName               BINARY(32)    4         32  (first 4 bytes are the number of bytes used for the string)
  --   LoggingLevel             INT           36        4
  --   UserGUID                 BINARY(48)    40        48  (first 4 bytes are the number of bytes used for the string)
  --   TrackChanges             TINYINT       88        1
  --

  DECLARE @contextData VARBINARY(MAX);
  SET @contextData = ISNULL(CONTEXT_INFO(), 0x);

  --
  -- Ensure that we have a valid context
  --
  IF( [dbo].[{GetInt}](@contextData, 0) = {MagicNumber} )
  BEGIN
    IF( @threadName IS NOT NULL ) SET @threadName = [dbo].[{GetString}](@contextData, 4, 32);
    IF( @loggingLevel IS NOT NULL ) SET @loggingLevel = [dbo].[{GetInt}](@contextData, 36);
    IF( @userGUID IS NOT NULL ) SET @userGUID = [dbo].[{GetString}](@contextData, 40, 48);
    IF( @bTrackChanges IS NOT NULL ) SET @bTrackChanges = [dbo].[{GetBool}](@contextData, 88);
  END
  ELSE
  BEGIN
    SET @threadName = NULL;
    SET @loggingLevel = NULL;
    SET @userGUID = NULL;
    SET @bTrackChanges = NULL;
  END;

END;
"        ;

        // MAGIC_NUMBER goes in with the name so the text can check the block's marker.
        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName, MagicNumber = MAGIC_NUMBER } );
      }

      return;
    }

    public void DeclareSetSqlContext( bool bCreate )
    {
      string strName = m_Base.DeclareProcName( bCreate, MethodBase.GetCurrentMethod() );
      if( bCreate )
      {
        // Fields are written in rising offset order: marker 0, thread 4, level 36, GUID 40, flag
        // 88. On a new block each write therefore starts exactly at the current end, at lengths 4,
        // 36, 40, 88 and 89, and StuffBinary's beyond-the-end check is not hit. Later calls may
        // change any subset. The first call must give all four fields so no gap is left. The
        // finished block is saved back with SET CONTEXT_INFO.
        string strDefn =
          @"
CREATE PROCEDURE [dbo].[{DeclareName}](

  @threadName NVARCHAR(MAX) = NULL,
  @loggingLevel INT = NULL,
  @userGUID NVARCHAR(MAX) = NULL,
  @bTrackChanges BIT = NULL

) AS
BEGIN
  SET NOCOUNT ON;

  --
  -- The context variables are stored in a binary block as follows:
  --   Name                     Type          Offset    Size
  --   MagicNumber              INT           0         4
  --   ThreadName               BINARY(32)    4         32  (first 4 bytes are the number of bytes used for the string)
  --   LoggingLevel             INT           36        4
  --   UserGUID                 BINARY(48)    40        48  (first 4 bytes are the number of bytes used for the string)
  --   TrackChanges             TINYINT       88        1
  --

  DECLARE @contextData VARBINARY(MAX);
  SET @contextData = ISNULL(CONTEXT_INFO(), 0x);

  --
  -- If we don't have a valid context yet, all fields must be provided
  --
  IF( [dbo].[{GetInt}](@contextData, 0) <> {MagicNumber} )
  BEGIN
    IF( (@threadName IS NULL) OR
        (@loggingLevel IS NULL) OR
        (@userGUID IS NULL) OR
        (@bTrackChanges IS NULL) ) EXEC [dbo].[{ThrowError}] N'All parameters must be provided the first time the context is set!';

    EXEC [dbo].[{SetInt}] @contextData OUTPUT, 0, {MagicNumber};
  END;

  IF( @threadName IS NOT NULL ) EXEC [dbo].[{SetString}] @contextData OUTPUT, 4, 32, @threadName;

  IF( @loggingLevel IS NOT NULL ) EXEC [dbo].[{SetInt}] @contextData OUTPUT, 36, @loggingLevel;

  IF( @userGUID IS NOT NULL ) EXEC [dbo].[{SetString}] @contextData OUTPUT, 40, 48, @userGUID;

  IF( @bTrackChanges IS NOT NULL ) EXEC [dbo].[{SetBool}] @contextData OUTPUT, 88, @bTrackChanges;

  SET CONTEXT_INFO @contextData;

END;
"        ;

        // The same MAGIC_NUMBER is both compared and written, so blocks this procedure saves pass
        // the check in the get procedure.
        m_Base.ExecuteCmd( strDefn, new { DeclareName = strName, MagicNumber = MAGIC_NUMBER } );
      }

      return;
    }
  }
}
