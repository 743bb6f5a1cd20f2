using Newtonsoft.Json;
using WebAPI;
using WebAPI.Responses;
using Xunit;

public class OnlineTests
{
	[Fact]
	public void AJoinResponseIsUsableOnlyWithASessionAndAServer()
	{
		var ok = JsonConvert.DeserializeObject<JoinResponse>("{\"game_id\":\"g1\",\"host\":\"127.0.0.1\",\"port\":4555,\"token\":\"t\",\"idx\":2}");
		Assert.True(ok.IsValid());
		Assert.Equal(2, ok.idx);

		Assert.False(JsonConvert.DeserializeObject<JoinResponse>("{\"game_id\":\"g1\",\"port\":4555}").IsValid());
		Assert.False(JsonConvert.DeserializeObject<JoinResponse>("{\"game_id\":\"g1\",\"host\":\"127.0.0.1\",\"port\":70000}").IsValid());
	}

	[Fact]
	public void ATransportFailureReachesTheCallerAsAnErrorWithoutData()
	{
		IWWWResult r = new TransportError("Lost connection");
		Assert.Null(r.Data());

		IWWWError e = r.Error();
		Assert.Equal(418, e.StatusCode());
		Assert.Equal("Lost connection", e.Description());
		Assert.Equal(EErrorTermination.User, e.Termination());
		Assert.Equal(EIsMultiplayerAllowed.Yes, e.IsMultiplayerAllowed());
		IWWWResult down = new TransportError("Server down", EIsMultiplayerAllowed.No);
		Assert.Equal(EIsMultiplayerAllowed.No, down.Error().IsMultiplayerAllowed());
	}
}
