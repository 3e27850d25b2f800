/*
 * Represents one SSDT project in Visual Studio and parses its .sql files with the database
 * language service. The constructor resolves a project scope provider and binds it to the
 * project's full name. Parse walks the project tree, and each SQL file gets a cached
 * ScriptTargetProvider keyed by its full path. The parser writes its results into the shared scope
 * provider. A rename rebuilds the server information and rebinds the moniker before Renamed is
 * raised.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.Integration.Interfaces;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Microsoft;
using EnvDTE;
using EnvDTE80;

namespace Devart.SytaTor.ZalbeLia.Integration
{
	class SSDTProject : ISSDTProject
  {
    const string DefaultSchema = "dbo";

    EnvDTE.Project native;
    IIocContainer container;
    IDbLanguageService languageService;
    IProjectScopeProvider projectScopeProvider;
    /// <summary>
    /// Used to observe every item that is added or parsed.
    /// </summary>
    SSDTProjectSupport support;

    /// <summary>
    /// Maps item monikers, which are full file paths, to the target provider created for them.
    /// </summary>
    Dictionary<string, ISyntaxTargetProvider> providers;

    public SSDTProject(IIocContainer container, SSDTProjectSupport support, EnvDTE.Project native)
    {
      this.native = native;
      this.container = container;
      this.support = support;

      Information = new SSDTProjectServerInfo(native, DefaultSchema);

      providers = new Dictionary<string, ISyntaxTargetProvider>();

      languageService = container.ResolveDbLanguage();

      var scopeFactory = container.Resolve<IScopeProviderFactory>();
      // The cast throws if the factory returns a provider that is not an IProjectScopeProvider.
      projectScopeProvider = (IProjectScopeProvider)scopeFactory.GetScopeProvider("ProjectScopeProvider");
      projectScopeProvider.ProjectMoniker = Moniker;
    }

    public string Moniker
    {
      get { return native.FullName; }
    }

    public IServerInformation Information
    {
      get;
      private set;
    }

    public ISyntaxTargetProvider GetTargetProvider(string itemMoniker)
    {
      ISyntaxTargetProvider res;
      if (providers.TryGetValue(itemMoniker, out res))
        return res;

      // Every cached provider wraps the same project scope provider. The cast requires that object
      // to also implement IScriptScopeProvider.
      res = new ScriptTargetProvider((IScriptScopeProvider)projectScopeProvider);
      providers.Add(itemMoniker, res);
      return res;
    }

    public void Parse()
    {
      InternalParse(native.ProjectItems);
    }

    public void Add(ProjectItem item)
    {
      support.Observe(item);
      // Observation happens for any added item, but Parse(item) goes on to parse only physical
      // .sql files. ParseFile observes those a second time.
      Parse(item);
    }

    public void Parse(ProjectItem item)
    {
      if (item != null && IsFile(item) && IsSql(item))
        ParseFile(item);
    }
    
    #region Helpers
    void InternalParse(ProjectItems items)
    {
      // A child that is a SQL file is parsed and not descended into. Any other child with
      // sub-items, such as a folder, is walked recursively.
      foreach (ProjectItem child in items)
        if (IsFile(child) && IsSql(child))
          ParseFile(child);
        else if (child.ProjectItems != null && child.ProjectItems.Count > 0)
          InternalParse(child.ProjectItems);
    }

    bool IsFile(ProjectItem item)
    {
      return new Guid(item.Kind) == Microsoft.VisualStudio.VSConstants.GUID_ItemType_PhysicalFile;
    }

    bool IsSql(ProjectItem item)
    {
      // The match is case-sensitive, so an item named "Build.SQL" is not treated as SQL.
      return item.Name.EndsWith(".sql");
    }

    void ParseFile(ProjectItem native)
    {
      this.support.Observe(native);

      var parser = (IDbSource)languageService.CreateSource();
      // The file's full path serves as both the parser moniker and the provider cache key. Parsing
      // the same file again reuses its provider.
      string moniker = (string)native.Properties.Item("FullPath").Value;
      ISyntaxTargetProvider provider = GetTargetProvider(moniker);
      parser.ServerInformation = Information;
      parser.Moniker = moniker;
      parser.RegisterTargetProvider(provider);

      try
      {
        parser.TextBuffer = new Utils.FileBuffer(moniker, null);
        parser.Parse(new ParseOptions(ParseRequest.Default), null);
      }
      finally
      {
        // Unregistering in finally detaches the provider even when reading the file or parsing
        // throws. The exception still propagates to the caller.
        parser.UnregisterTargetProvider(provider);
      }
    }
    #endregion
    
    #region ISSDTProject Members

    public void Reset(string path)
    {
      projectScopeProvider.Reset(path);
    }

    #endregion
    
    #region Recent
    internal void OnRename(string oldName)
    {
      // A new server information object is built from the renamed project, and the scope provider
      // is pointed at the new full name. Renamed subscribers therefore see the updated state along
      // with the old name.
      Information = new SSDTProjectServerInfo(this.native, DefaultSchema);
      projectScopeProvider.ProjectMoniker = Moniker;
      this.Renamed?.Invoke(this, new EventArgs<string>(oldName));
    }

    public event EventHandler<EventArgs<string>> Renamed;

    #endregion
  }
}
