using System;
using Telerik.Versioning;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The versioning engine (011) in the hosted application (tests/Site/web.config, section telerik/versioning):
	/// the versions of an item that VersionManager keeps on PostgreSQL.
	/// </summary>
	[Collection("PostgreSQL")]
	public class VersioningTests
	{
		[Fact]
		public void VersionsOfAnItemAreKeptAndRolledBack()
		{
			HostedSite.Run(KeepAndRollBack);
		}

		private static void KeepAndRollBack()
		{
			VersionManager manager = new VersionManager();
			Guid id = Guid.NewGuid();
			manager.CreateItem(id, new IVersionData[] { new VersionData("Content", "first"), new VersionData("Size", 5) }, true);
			manager.CreateItem(id, new IVersionData[] { new VersionData("Content", "second"), new VersionData("Size", 6) }, true);
			// Each CreateItem on the same id adds a version, so the two calls leave version 2
			// current.
			Assert.Equal(2, manager.GetVersion(id));
			Assert.Equal("first", manager.GetItem(id, 1).Data[0].Data);
			// Data keeps the order of the array given to CreateItem, so index 1 is Size.
			Assert.Equal(6, manager.GetItem(id, 2).Data[1].Data);

			// the rollback comes in another request, with an empty object cache (CmsHttpModule)
			Norrinex.ORMapper.Base.DataConnection.InitWebRequest();
			manager.RollbackItem(id, 1);
			Assert.Equal(1, manager.GetVersion(id));
			Assert.Equal("first", manager.GetItem(id).Data[0].Data);

			// a value of another type (a Guid) is kept serialized
			Guid other = Guid.NewGuid(), reference = Guid.NewGuid();
			manager.CreateItem(other, new IVersionData[] { new VersionData("Reference", reference) }, true);
			// A new request again, so the Guid must come back from storage, deserialized to its
			// own type.
			Norrinex.ORMapper.Base.DataConnection.InitWebRequest();
			Assert.Equal(reference, manager.GetItem(other, 1).Data[0].Data);
		}
	}
}
