/*
 * Checks that game ids compare and hash by value, and that league ids, including the invalid one,
 * round-trip through the JSON save serializer.
 */
using System.Collections.Generic;
using System.IO;
using DORNEMEX.Types;
using DORNEMEX.Utility.FileIO;
using Xunit;

public class CoreTypesTests
{
	[Fact]
	public void IdsCompareAndHashByValue()
	{
		LeagueId a = LeagueId.FabricateLeagueId("L1");
		LeagueId b = LeagueId.FabricateLeagueId("L1");
		Assert.True(a == b);
		Assert.True(a != LeagueId.Invalid);
		// Custom team ids derived from equal league ids are equal too.
		Assert.Equal(TeamId.GetCustomTeamId(a), TeamId.GetCustomTeamId(b));

		var by_league = new Dictionary<LeagueId, int>();
		by_league[a] = 1;
		// A key stored under a can be read with b, so the hash follows the value.
		Assert.Equal(1, by_league[b]);

		Assert.True(new CarPartId(2) == new CarPartId(2));
		Assert.False(new CarPartId(2) == new CarPartId(3));
		// Ids the save serializer builds start with no value.
		Assert.True(new TrackId().Equals(new TrackId()));
	}

	[Fact]
	public void LeagueIdsSurviveTheSaveSerializer()
	{
		var serializer = new JsonStreamSerializer();
		var stream = new MemoryStream();
		serializer.Serialize(stream, new List<LeagueId> { LeagueId.FabricateLeagueId("L2"), LeagueId.Invalid });

		// Rewound so the serializer reads back what it wrote.
		stream.Position = 0;
		List<LeagueId> loaded = serializer.Deserialize<List<LeagueId>>(stream);

		Assert.Equal(2, loaded.Count);
		Assert.True(loaded[0] == LeagueId.FabricateLeagueId("L2"));
		Assert.True(loaded[1] == LeagueId.Invalid);

		// A save that names a type from outside the game loads nothing.
		var altered = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("{\"$type\":\"System.Text.StringBuilder, System.Private.CoreLib\"}"));
		// The expected result is null, not an exception.
		Assert.Null(serializer.Deserialize<object>(altered));
	}
}
