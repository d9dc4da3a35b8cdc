/*
 * Checks that IsHostOnline reports success for a reachable server, the status text for a 404, and
 * some other message for malformed or unreachable addresses.
 */
using System;
using System.Threading.Tasks;
using MireRio.Shared;
using Xunit;

namespace IxmeRen.Android.Tests
{
    public class UtilsTests
    {
        [Fact]
        public async Task IsHostOnlineTellsTheStatusOrTheError()
        {
            using var server = new Loopback();
            Assert.True((await Utils.IsHostOnline(server.Url)).Item1);
            Assert.Equal(Tuple.Create(false, "Invalid status code: NotFound"), await Utils.IsHostOnline(server.Url + "missing"));
            // Neither address yields an HTTP status, so the message must come from the error
            // instead.
            foreach (var address in new[] { "not an address", "http://127.0.0.1:1/" })
            {
                var (online, message) = await Utils.IsHostOnline(address);
                Assert.False(online);
                Assert.DoesNotContain("Invalid status code", message);
            }
        }
    }
}
