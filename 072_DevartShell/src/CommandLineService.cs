using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using System.Collections;

namespace Devart.Shell
{
  /// <summary>
  /// Maps command-line switch names to ICommandLineProvider types and creates the provider for a
  /// given switch.
  /// </summary>
  [Export(typeof(ICommandLineService))]
  [Service(typeof(ICommandLineService))]
  internal class CommandLineService : ICommandLineService
  {
    #region MemberData
    /// <summary>
    /// Provides map from argument to middle level providers metadata.
    /// </summary>
    private Dictionary<string, CommandLineInfo> arguments = new Dictionary<string, CommandLineInfo>( 5 );
    #endregion
    #region ctor
    /// <summary>
    /// Constructor withoput params.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public CommandLineService()
    {
    }
    #endregion
    #region IDisposable implementation
    /// <summary>
    /// IDisposable implementation
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Dispose()
    {
    }
    #endregion

    #region ICommandLineService implementation

    /// <summary>
    /// Returns command line arguments.
    /// </summary>
    public IEnumerable<string> Arguments
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        // Returns the live key collection, so it reflects later Clear or Load calls.
        return this.arguments.Keys;
      }
    }
    /// <summary>
    /// Initializes storage to work
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Load()
    {
    }
    /// <summary>
    /// Deinitializes storage, frees used resources.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Unload()
    {
      DiscardLoadedData();
    }
    #endregion
    #region ICacheable

    /// <summary>
    /// Non interface public method. Called to discard loaded data.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public void DiscardLoadedData()
    {
      this.arguments.Clear();
    }

    /// <summary>
    /// Non interface public method. Called to load from storage stream data
    /// about commands enabled in application.
    /// </summary>
    /// <param name="stream">Stream to load data from.</param>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public void LoadFromCache( Stream stream )
    {
      // Entries are cleared first, so a stream that fails part way leaves only the entries read so
      // far.
      DiscardLoadedData();
      int count = StreamHelper.ReadInt( stream );
      // The format is a count followed by name and type-name string pairs, the same layout
      // SaveToCache writes. A duplicate name throws ArgumentException.
      for( int i = 0; i < count; i++ )
      {
        string name = StreamHelper.ReadString( stream );
        string typeName = StreamHelper.ReadString( stream );
        this.arguments.Add( name, new CommandLineInfo( name, typeName ) );
      }
    }
    /// <summary>
    /// Non interface public method. Called to store to storage stream data
    /// about arguments enabled in application.
    /// </summary>
    /// <param name="stream">Stream to save data to.</param>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public void SaveToCache( Stream stream )
    {
      IEnumerable<IExportDefinition> exports = ServiceManager.GetService<IMefService>().GetExports<ICommandLineProvider>();
      // When MEF returns no exports the current map is kept and an empty list is written, so a
      // later load of this stream finds the count it expects.
      if( exports == null )
      {
        StreamHelper.WriteInt( stream, 0 );
        return;
      }
      this.arguments.Clear();
      foreach( IExportDefinition exportDef in exports )
      {
        CommandLineInfo commentAttr = new CommandLineInfo( exportDef.GetProperty<string>( "Name" ), exportDef.Type );
        // Two providers exported with the same Name throw ArgumentException here, before anything
        // is written to the stream.
        this.arguments.Add( commentAttr.Name, commentAttr );
      }
      StreamHelper.WriteInt( stream, this.arguments.Count );
      foreach( KeyValuePair<string, CommandLineInfo> pair in this.arguments )
      {
        StreamHelper.WriteString( stream, pair.Value.Name );
        StreamHelper.WriteString( stream, pair.Value.TypeName );
      }
    }
    #endregion
    
    #region Public
    /// <summary>
    /// Public non interface member. Called to get provider for specified command.
    /// </summary>
    /// <param name="argument">Command to get provider.</param>
    /// <returns>Instance of ICommandLineProvider or null</returns>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public ICommandLineProvider GetCommandLineProvider( string argument )
    {
      ICommandLineProvider provider = null;
      if( !String.IsNullOrEmpty( argument ) )
      {
        CommandLineInfo info = null;
        if( !this.arguments.TryGetValue( argument, out info ) )
        {
          // An unknown switch is a usage error, not a null result.
          throw new CommandLineUsageException( String.Format( ShellSR.CmdLineInvalidSwitch, argument ) );
        }
        // The provider is created by type name each call, so every lookup gets a new instance. The
        // Guid.Empty argument is passed unchanged to the instance helper.
        return (ICommandLineProvider)MiscUtils.CreateInstanceWithContainer( info.TypeName, Guid.Empty );
      }
      // Only a null or empty argument reaches here, returning null.
      return provider;
    }
    #endregion
    #region MetadataHolder

    private class CommandLineInfo
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      public CommandLineInfo( string name, string typeName )
      {
        this.Name = name;
        this.TypeName = typeName;
      }
      public string Name { [MethodImpl( MethodImplOptions.NoInlining )]get; [MethodImpl( MethodImplOptions.NoInlining )]private set; }
      public string TypeName { [MethodImpl( MethodImplOptions.NoInlining )]get; [MethodImpl( MethodImplOptions.NoInlining )]private set; }
    }
    #endregion
  }
}
