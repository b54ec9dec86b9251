/*
 * Manages one IIS virtual directory through the ADSI provider in System.DirectoryServices. An
 * instance either wraps an existing DirectoryEntry or holds an alias plus EntryProperties flags,
 * and in that case currentEntry finds the entry lazily under a static root entry shared by all
 * instances. Create removes any directory with the same alias, adds a new one, optionally
 * configures authentication, debugging, friendly name, default document and ASP.NET script maps,
 * then commits the new entry and the root. Delete, Exists and SetLocalPath all go through the same
 * lazy lookup.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.DirectoryServices;


#endregion

namespace Telerik.SystemTools
{
	/// <summary>
	/// Summary description for VirtualDirectory.
	/// </summary>
	public class VirtualDirectory : IDisposable
	{
		#region Private Constants

		/// <summary>
		/// Schema class passed to Children.Find, Children.Add and the root's Delete call.
		/// </summary>
		static readonly string strSchema = "IIsWebVirtualDir";
		/// <summary>
		/// ADSI path of the root of web site 1 on the local machine; aliases are resolved as paths
		/// beneath this entry.
		/// </summary>
		static readonly string rootEntryAlias = "IIS://localhost/W3SVC/1/Root";

		#endregion

		#region Private Members

		/// <summary>
		/// Null until the first constructor sets it, a lookup in currentEntry finds it, or Create
		/// adds it.
		/// </summary>
		private DirectoryEntry					_directoryEntry = null;
		private string							_alias			= string.Empty;
        /// <summary>
        /// Stays None for instances built from an existing entry, so Create on such an instance
        /// skips all optional setup.
        /// </summary>
        private EntryProperties                 _entryProperties = EntryProperties.None;

		#endregion

		#region Private Static Members

		/// <summary>
		/// Created on the first read of rootEntry and reused by every instance afterwards.
		/// </summary>
		static private DirectoryEntry			_rootEntry		= null; 

		#endregion

		#region Constructors

		/// <summary>
		/// The alias comes from the entry's Name, and Delete later uses that name to remove the
		/// child from the root.
		/// </summary>
		public VirtualDirectory( DirectoryEntry dirEntry )
		{
			_directoryEntry = dirEntry;
			_alias			= dirEntry.Name;
		}

		/// <summary>
		/// Nothing touches IIS here; the lookup waits until currentEntry is first read.
		/// </summary>
		public VirtualDirectory( string alias, EntryProperties entryProperties )
		{
			_alias = alias;
            _entryProperties = entryProperties;
		}

		#endregion

		#region Private Static Methods

		/// <summary>
		/// Finds the desired virtual directory and returns it.
		/// </summary>
		/// <param name="rootEntry">
		/// The virtual directory which "children" should be searched for the desired virtual directory.
		/// </param>
		/// <param name="virtualDirectoryName">
		/// The virtual directory to find.
		/// </param>
		private static DirectoryEntry GetDirectoryEntry(DirectoryEntry rootEntry, string virtualDirectoryName)
		{
			// A null root ends a recursive search with no match.
			if (rootEntry == null)
			{
				return null;
			}

			try
			{
				return rootEntry.Children.Find(virtualDirectoryName, strSchema);
			}
			catch(System.IO.DirectoryNotFoundException)
			{
				return null;
			}
			catch(Exception)
			{
				// Any other failure from Find falls back to a walk through the path one segment at
				// a time. For "App/Sub", slash is 3 and searchFor is "App"; once a child named App
				// is found, the call recurses into it with "Sub".
				int slash = virtualDirectoryName.IndexOf( "/" );

				string searchFor;
				if( slash < 0 )
				{
					searchFor = virtualDirectoryName;
				}
				else
				{
					searchFor	= virtualDirectoryName.Substring( 0, slash );
				}

                foreach (DirectoryEntry dirEntry in rootEntry.Children)
                {
                    // string.Equals compares ordinally, so case must match exactly, and unlike
                    // Find no schema class is checked.
                    if (string.Equals(dirEntry.Name, searchFor))
                    {
                        if (slash < 0)
                        {
                            return dirEntry;
                        }

                        return GetDirectoryEntry( dirEntry, virtualDirectoryName.Substring( slash + 1, virtualDirectoryName.Length - slash - 1 ) );
                    }
                }
			}

			// Reached when no child matches the first segment.
			return null;
		}

		#endregion

		#region Public Static Properties

		/// <summary>
		/// Gets the Root directory of the IIS server.
		/// </summary>
		public static DirectoryEntry rootEntry
		{
			get 
			{
				if (_rootEntry == null)
				{
					_rootEntry = new DirectoryEntry(rootEntryAlias);
				}

				// Refreshed on every read, so callers see current property values rather than ones
				// cached by an earlier access.
				_rootEntry.RefreshCache();

				return _rootEntry;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the current directory entry.
		/// </summary>
		public DirectoryEntry currentEntry
		{
			get 
			{
				// A failed lookup leaves the field null, so the next read searches again and
				// callers must handle a null result.
				if ( _directoryEntry == null )
				{
					// Only an empty alias is rejected here; a null alias passes this check.
					if ( _alias == string.Empty)
					{
						throw new VirtualDirectoryException("Alias is not specified for the virtual directory!");
					}

					_directoryEntry = GetDirectoryEntry(rootEntry, _alias);
				}

				return _directoryEntry;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets the physical path to the directory on the HD.
		/// </summary>
		public void SetLocalPath(string newPath)
		{
			try
			{
				// If the directory does not exist, the null dereference is caught below like any
				// other failure, and the method returns without changing anything.
				currentEntry.Properties["Path"].Value = newPath;
				currentEntry.CommitChanges();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deletes the current virtual directory and all its properties.
		/// </summary>
		public void Delete() 
		{
			if (currentEntry != null)
			{
				// The entry's application is unloaded and deleted first, and then the root removes
				// the child itself by schema class and alias.
				currentEntry.Invoke("AppUnload", null);
				currentEntry.Invoke("AppDelete", null);
				currentEntry.CommitChanges();

				rootEntry.CommitChanges();

				rootEntry.Invoke("Delete", new object[2] {strSchema, _alias });
				rootEntry.CommitChanges();
			}
		}

		/// <summary>
		/// Gets the existence status of the virtual directory
		/// </summary>
		public bool Exists
		{
			get
			{
				// Reading currentEntry runs the lookup, so with no alias this throws
				// VirtualDirectoryException instead of returning false.
				if (currentEntry != null)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the alias of the virtual directory.
		/// </summary>
		public string Alias
		{
			get
			{
				return _alias;
			}
		}

		/// <summary>
		/// Creates the specified virtual directory.
		/// </summary>
		/// <param name="physicalPath">
		/// The physical path the new virtual directory points to.
		/// </param>
		public void Create(string physicalPath)
		{
			// An empty path is rejected before anything in IIS changes.
			if ( physicalPath.Length == 0 )
			{
				throw new VirtualDirectoryException("Physical path for the virtual directory is not specified.");
			}

			// An existing directory with this alias is removed first, so Create replaces it rather
			// than adding a duplicate child.
			if (currentEntry!=null)
			{
				Delete();
			}

			// The new entry replaces the cached one, so later calls work on the created directory.
			_directoryEntry = rootEntry.Children.Add(_alias, strSchema);

			_directoryEntry.Properties["Path"].Insert(0, physicalPath);
			_directoryEntry.Invoke("AppCreate", true);

			// None is 1, not 0, so any value with another flag set passes this test. With
			// NotAnonymous | AllowDebugging (6), authentication and debugging are applied because
			// 6 & 2 and 6 & 4 are nonzero, and the friendly name is skipped because 6 & 8 is 0.
			// The default document and script maps are set whenever this block runs.
			if ( _entryProperties != EntryProperties.None )
			{
				SetDefaultDocument();
				SetUpAppAuthentication();
				SetUpAppDebugging();
				SetUpAppFriendlyName();
				SetASPNetMaps();
			}

			_directoryEntry.CommitChanges();

			rootEntry.CommitChanges();
		}

		private void SetUpAppFriendlyName()
		{
            if ( ( ( _entryProperties & EntryProperties.FriendlyName ) > 0 ) || ( _entryProperties == EntryProperties.All ) )
            {
                // The alias doubles as the application's friendly name.
                _directoryEntry.Properties["AppFriendlyName"].Value = _alias;
            }
		}

		private void SetUpAppDebugging()
		{
            if ( ( ( _entryProperties & EntryProperties.AllowDebugging ) > 0 ) || ( _entryProperties == EntryProperties.All ) )
            {
                _directoryEntry.Properties["AppAllowDebugging"][0] = true;
            }
        }

		private void SetUpAppAuthentication()
		{
			if ( ( ( _entryProperties & EntryProperties.NotAnonymous ) > 0 ) || ( _entryProperties == EntryProperties.All ) )
			{
                    // Turns off anonymous access and enables Basic and NTLM by overwriting the
                    // first value of each property.
                    _directoryEntry.Properties["AuthAnonymous"][0] = false;
				    _directoryEntry.Properties["AuthBasic"][0] = true;
				    _directoryEntry.Properties["AuthNTLM"][0]  = true;
			}
		}

		private void SetDefaultDocument()
		{
			// The bit is ORed into the existing flags, so the other bits are kept; the cast
			// expects the property to hold an int.
			_directoryEntry.Properties["DirBrowseFlags"].Value = (int)_directoryEntry.Properties["DirBrowseFlags"].Value | 0x40000000;
			// Replaces any previous default document list with this single name.
			_directoryEntry.Properties["DefaultDoc"].Value  = "Default.aspx";
		}

		private void SetASPNetMaps()
		{
			// Built from the runtime directory of the CLR running this code, so the handlers point
			// at that framework. The format expects the directory to end in a separator.
			string aspnetisapi = string.Format("{0}aspnet_isapi.dll", System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory());
			
			// This is the live ScriptMaps collection of the new entry, so removals and additions
			// are saved by the commit in Create.
			PropertyValueCollection vals = _directoryEntry.Properties["ScriptMaps"];

			ClearASPNetMaps(vals);
			// Each value lists the extension, the handler path, a numeric flag and the allowed
			// verbs, separated by commas.
			vals.Add( string.Format(".aspx,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".asax,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".ascx,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".ashx,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".asmx,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".aspx,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".axd,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".vsdisco,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".rem,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".soap,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".config,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".cs,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".csproj,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".vb,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".vbproj,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".webinfo,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".licx,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".resx,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".resources,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".jsl,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".java,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".vjsproj,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".asbx,{0},1,GET,HEAD,POST", aspnetisapi) );
			vals.Add( string.Format(".master,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".skin,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".compiled,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".browser,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".mdb,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".jsl,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".vjsproj,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".sitemap,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".msgx,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".ad,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".dd,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".ldd,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".sd,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".cd,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".adprototype,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".lddprototype,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".sdm,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".sdmDocument,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".ldb,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi) );
			vals.Add( string.Format(".svc,{0},1,GET,HEAD,POST,DEBUG", aspnetisapi));
			vals.Add( string.Format(".mdf,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi));
			vals.Add( string.Format(".ldf,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi));
			vals.Add( string.Format(".java,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi));
			vals.Add( string.Format(".exclude,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi));
			vals.Add( string.Format(".refresh,{0},5,GET,HEAD,POST,DEBUG", aspnetisapi));
			vals.Add( string.Format(".rss,{0},1,GET,HEAD,POST,DEBUG",aspnetisapi));
			vals.Add( string.Format(".template,{0},1,GET,HEAD,POST,DEBUG",aspnetisapi));
}

		/// <summary>
		/// Clears older maps for these extensions so the list added by SetASPNetMaps does not sit
		/// beside them.
		/// </summary>
		private void ClearASPNetMaps( PropertyValueCollection vals )
		{
			string[] names = new string[]{".asax",  
										  ".ascx",  
										  ".ashx", 
										  ".asmx", 
										  ".aspx", 
										  ".axd",
										  ".vsdisco",
										  ".rem",
										  ".soap",
										  ".config",
										  ".cs",
										  ".csproj",
										  ".vb",
										  ".vbproj",
										  ".webinfo",
										  ".licx",
										  ".resx",
										  ".resources",
										  ".jsl",
										  ".java",
										  ".vjsproj",
										  ".asbx",
										  ".rss"
										 };
			
			// Iterating a copied array lets Remove change vals inside the loop, which enumerating
			// vals directly would not allow.
			string[] all = new string[vals.Count];

			vals.CopyTo(all, 0);

			foreach(string o in all)
			{
				foreach(string name in names)
				{
					// Matching is by substring anywhere in the value, so ".cs" also removes
					// ".csproj,..." and ".css,..." entries, and a match inside the handler path
					// counts too.
					if( o.IndexOf(name) >= 0 )
					{
						vals.Remove(o);
						// Stops after the first matching name so each value is removed at most
						// once.
						break;
					}
				}
			}
		}

		#endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose main resources for this Virtual Directory object.
        /// Note: Will not dispose the '_rootEntry' object since it is a shared resource.
        /// </summary>
        public void Dispose()
        {
            // Only this instance's entry is released, and the field keeps its reference
            // afterwards.
            if (_directoryEntry != null)
            {
                _directoryEntry.Close();
                _directoryEntry.Dispose();
            }
        }

        #endregion

    }
}
