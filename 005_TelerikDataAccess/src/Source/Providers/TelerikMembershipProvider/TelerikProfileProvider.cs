/*
 * Stores ASP.NET profile values for the users of one application, using the same Connect and
 * application lookup as the membership provider. GetPropertyValues reads a profile back in two
 * passes: first the typed UserMetaInfo rows, then the serialized entries decoded from
 * PropertyNames. SetPropertyValues writes both forms in one transaction, creating the user and
 * profile rows when they are missing, and IsTyped decides which form each value takes. The
 * remaining methods delete profiles or page through them, and Infos turns Profile rows into
 * ProfileInfo objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Text;
using System.Web.Profile;
using Norrinex.ORMapper.Base;

namespace Telerik.DataAccess.AspnetProviders
{
	/// <summary>
	/// Profile provider on the mapper: one Profile row per user of the application (applicationName).
	/// Values of type string (up to 256 characters), bool, DateTime, int and double are kept typed, one
	/// UserMetaInfo row each; the others are serialized into the Profile row as SqlProfileProvider does
	/// (PropertyNames "name:S|B:start:length:", PropertyValuesString, PropertyValuesBinary).
	/// A profile of an anonymous visitor gets an anonymous user row.
	/// </summary>
	public class TelerikProfileProvider : ProfileProvider
	{
		/// <summary>
		/// Property types kept typed in UserMetaInfo rows. They are matched exactly, so a nullable
		/// or derived type falls back to the serialized form.
		/// </summary>
		private static readonly Dictionary<Type, MetaValueTypes> metaTypes = new Dictionary<Type, MetaValueTypes>() {
			{ typeof(string), MetaValueTypes.Text }, { typeof(bool), MetaValueTypes.Boolean }, { typeof(DateTime), MetaValueTypes.DateTime },
			{ typeof(int), MetaValueTypes.Integer }, { typeof(double), MetaValueTypes.FloatingPoint } };
		private string applicationName;
		private Application app;

		public override void Initialize(string name, NameValueCollection config)
		{
			if (String.IsNullOrEmpty(name))
				name = "TelerikProfileProvider";
			ApplicationName = TelerikMembershipProvider.Connect(name, config);
			if (String.IsNullOrEmpty(config["description"]))
			{
				config.Remove("description");
				config.Add("description", "Profile provider on the Norrinex mapper");
			}
			base.Initialize(name, config);
		}

		/// <summary>
		/// The application whose profiles the provider keeps; set, it is found or created in telerik_Applications.
		/// </summary>
		public override string ApplicationName
		{
			get { return applicationName; }
			set
			{
				app = Application.GetApplication(value);
				applicationName = value;
			}
		}

		#region Values

		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
		{
			SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
			foreach (SettingsProperty property in collection)
			{
				// ProviderSpecific becomes String for primitives and strings, and Xml otherwise,
				// so a value that is serialized has a definite form.
				if (property.SerializeAs == SettingsSerializeAs.ProviderSpecific)
					property.SerializeAs = property.PropertyType.IsPrimitive || property.PropertyType == typeof(string)
						? SettingsSerializeAs.String : SettingsSerializeAs.Xml;
				values.Add(new SettingsPropertyValue(property));
			}
			// Unlike the membership lookups, this also finds anonymous users, whose profiles are
			// read the same way.
			User user = app.GetUserByName((string)context["UserName"]);
			Profile profile = user == null ? null : user.Profile;
			// Without a user or a profile, every value keeps the default of its property.
			if (profile == null)
				return values;
			foreach (UserMetaInfo meta in profile.MetaData)
			{
				SettingsPropertyValue value = values[meta.PropertyName];
				if (value != null)
				{
					// Values read from storage are marked clean, so reading alone does not make a
					// later save see a change.
					value.PropertyValue = meta.Value;
					value.IsDirty = false;
				}
			}
			// Entries come in groups of four: name, S or B, start and length.
			// "Color:S:0:4:Size:B:0:12:" gives Color as four characters from 0 of
			// PropertyValuesString and Size as the first 12 bytes of PropertyValuesBinary. The
			// empty part left by the trailing colon fails the i + 3 bound.
			string[] names = (profile.PropertyNames ?? String.Empty).Split(':');
			for (int i = 0; i + 3 < names.Length; i += 4)
			{
				SettingsPropertyValue value = values[names[i]];
				if (value == null)
					continue;
				int start = Int32.Parse(names[i + 2]), length = Int32.Parse(names[i + 3]);
				// A length of -1 marks a null value written by SetPropertyValues.
				if (length < 0)
					value.PropertyValue = null;
				else if (names[i + 1] == "S")
					value.SerializedValue = profile.PropertyValuesString.Substring(start, length);
				else
				{
					byte[] bytes = new byte[length];
					Buffer.BlockCopy(profile.PropertyValuesBinary, start, bytes, 0, length);
					value.SerializedValue = bytes;
				}
				value.IsDirty = false;
			}
			return values;
		}

		public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
		{
			string username = (string)context["UserName"];
			bool authenticated = (bool)context["IsAuthenticated"];
			bool dirty = false;
			foreach (SettingsPropertyValue value in collection)
				dirty |= value.IsDirty && (authenticated || AllowAnonymous(value));
			if (String.IsNullOrEmpty(username) || !dirty)
				return;

			User user = app.GetUserByName(username);
			Transaction tran = new Transaction();
			try
			{
				// A first save creates the user row, marked anonymous for a visitor who is not
				// authenticated, with an empty password and salt. The membership provider's
				// CreateUser later turns such an anonymous row into a member.
				if (user == null)
				{
					user = app.CreateUser(username);
					user.IsAnonymous = !authenticated;
					user.Password = user.PasswordSalt = String.Empty;
					OdbClass.Create(user, tran);
				}
				else
					tran.Join(user);
				user.LastActivityDate = DateTime.Now;
				Profile profile = user.Profile;
				if (profile == null)
					OdbClass.Create(profile = new Profile(user.UserId), tran);
				else
					tran.Join(profile);
				// Existing typed rows are indexed by property name, so each value can reuse,
				// update or delete its row.
				Dictionary<string, UserMetaInfo> metas = new Dictionary<string, UserMetaInfo>();
				foreach (UserMetaInfo meta in profile.MetaData)
					metas[meta.PropertyName] = meta;

				// The serialized entries are rebuilt on every save, so the three Profile fields
				// hold only the values written in this call.
				StringBuilder names = new StringBuilder(), strings = new StringBuilder();
				MemoryStream binary = new MemoryStream();
				foreach (SettingsPropertyValue value in collection)
				{
					if (!authenticated && !AllowAnonymous(value))
						continue;
					UserMetaInfo meta;
					metas.TryGetValue(value.Name, out meta);
					MetaValueTypes type;
					// A typed value updates its UserMetaInfo row, creating it when missing, and is
					// left out of the serialized form.
					if (IsTyped(value, out type))
					{
						if (meta == null)
						{
							meta = new UserMetaInfo();
							meta.UserId = user.UserId;
							meta.PropertyName = value.Name;
							OdbClass.Create(meta, tran);
						}
						else
							tran.Join(meta);
						meta.ValueType = type;
						meta.Value = value.PropertyValue;
						continue;
					}
					// A value that is no longer typed, such as a string grown past 256 characters,
					// loses its old UserMetaInfo row and keeps only the serialized entry.
					if (meta != null)
						tran.Delete(meta);
					// A deserialized null stays null instead of being serialized, and is written
					// with start and length -1.
					object serialized = value.Deserialized && value.PropertyValue == null ? null : value.SerializedValue;
					if (serialized is string)
					{
						// The start is the current length of the string buffer, so "blue" written
						// after "red" is recorded as name:S:3:4:.
						names.AppendFormat("{0}:S:{1}:{2}:", value.Name, strings.Length, ((string)serialized).Length);
						strings.Append((string)serialized);
					}
					else if (serialized is byte[])
					{
						names.AppendFormat("{0}:B:{1}:{2}:", value.Name, binary.Length, ((byte[])serialized).Length);
						binary.Write((byte[])serialized, 0, ((byte[])serialized).Length);
					}
					else
						names.AppendFormat("{0}:B:-1:-1:", value.Name);
				}
				profile.PropertyNames = names.ToString();
				profile.PropertyValuesString = strings.ToString();
				profile.PropertyValuesBinary = binary.ToArray();
				profile.LastUpdatedDate = DateTime.Now;
				tran.Commit();
			}
			catch (Exception)
			{
				// the user and its rows leave the transaction, so that a later save can join them
				tran.Rollback();
				throw;
			}
		}

		private static bool AllowAnonymous(SettingsPropertyValue value)
		{
			// Only a boxed true counts, so a missing attribute means not allowed.
			return Equals(true, value.Property.Attributes["AllowAnonymous"]);
		}

		/// <summary>
		/// Whether the value is kept in a UserMetaInfo row, and as which type.
		/// </summary>
		private static bool IsTyped(SettingsPropertyValue value, out MetaValueTypes type)
		{
			// Names over 50 characters are never typed. A string is typed only when it is non-null
			// and at most 256 characters long, while bool, DateTime, int and double values always
			// are.
			if (!metaTypes.TryGetValue(value.Property.PropertyType, out type) || value.Name.Length > 50)
				return false;
			string text = value.PropertyValue as string;
			return type != MetaValueTypes.Text || text != null && text.Length <= 256;
		}

		#endregion

		#region Profiles

		public override int DeleteProfiles(ProfileInfoCollection profiles)
		{
			List<string> usernames = new List<string>();
			foreach (ProfileInfo profile in profiles)
				usernames.Add(profile.UserName);
			return DeleteProfiles(usernames.ToArray());
		}

		public override int DeleteProfiles(string[] usernames)
		{
			int count = 0;
			// All deletions share one transaction committed at the end, and only the Profile rows
			// are deleted. Unknown names and users without a profile are skipped and not counted.
			Transaction tran = new Transaction();
			foreach (string username in usernames)
			{
				User user = app.GetUserByName(username);
				if (user != null && user.Profile != null)
				{
					tran.Delete(user.Profile);
					count++;
				}
			}
			tran.Commit();
			return count;
		}

		public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
		{
			int total;
			List<string> usernames = new List<string>();
			// Every matching profile is fetched as page 0 with a page size of int.MaxValue, then
			// deleted by user name.
			foreach (Profile profile in app.GetAllProfiles(authenticationOption, 0, int.MaxValue, out total, userInactiveSinceDate))
				usernames.Add(profile.User_lnk.UserName);
			return DeleteProfiles(usernames.ToArray());
		}

		public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate)
		{
			int total;
			// Only the total returned in the out value is used.
			app.GetAllProfiles(authenticationOption, 0, int.MaxValue, out total, userInactiveSinceDate);
			return total;
		}

		public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords)
		{
			return Infos(app.GetAllProfiles(authenticationOption, pageIndex, pageSize, out totalRecords), pageSize);
		}

		public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate,
			int pageIndex, int pageSize, out int totalRecords)
		{
			return Infos(app.GetAllProfiles(authenticationOption, pageIndex, pageSize, out totalRecords, userInactiveSinceDate), pageSize);
		}

		/// <summary>
		/// One page of the profiles of the users whose name is like the pattern (SQL LIKE, case-insensitive).
		/// </summary>
		public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch,
			int pageIndex, int pageSize, out int totalRecords)
		{
			return Infos(app.FindProfilesByUserName(authenticationOption, usernameToMatch, pageIndex, pageSize, out totalRecords), pageSize);
		}

		public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch,
			DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords)
		{
			return Infos(app.FindProfilesByUserName(authenticationOption, usernameToMatch, pageIndex, pageSize, out totalRecords,
				userInactiveSinceDate), pageSize);
		}

		/// <summary>
		/// The ProfileInfo of each profile; none for page size 0, which asks for the total only.
		/// </summary>
		private static ProfileInfoCollection Infos(IList<Profile> profiles, int pageSize)
		{
			ProfileInfoCollection infos = new ProfileInfoCollection();
			// A page size of 0 gives an empty collection, while totalRecords still holds the
			// count.
			if (pageSize > 0)
				foreach (Profile profile in profiles)
				{
					User user = profile.User_lnk;
					// The size is the sum of the lengths of the three serialized parts; 24 name
					// characters, 10 string characters and 12 bytes give 46. Typed UserMetaInfo
					// values are not counted.
					int size = (profile.PropertyNames ?? String.Empty).Length + (profile.PropertyValuesString ?? String.Empty).Length
						+ (profile.PropertyValuesBinary == null ? 0 : profile.PropertyValuesBinary.Length);
					infos.Add(new ProfileInfo(user.UserName, user.IsAnonymous, user.LastActivityDate, profile.LastUpdatedDate, size));
				}
			return infos;
		}

		#endregion
	}
}
