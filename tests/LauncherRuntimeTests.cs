/*
 * Checks how JavaScriptSerializer maps catalog, settings, manifest, realm status and feed
 * documents onto the launcher's types, and what the channel picker labels look like. Each test
 * deserializes a literal JSON string and compares the result to fixed values, so property names
 * must match the JSON keys exactly as written.
 */
using System.Linq;
using System.Web.Script.Serialization;
using Xunit;

namespace ObdaraLauncher.Tests
{
    public class LauncherRuntimeTests
    {
        private static readonly JavaScriptSerializer Json = new JavaScriptSerializer();

        [Fact]
        public void PickerLabelsFollowEnabledNameAndEnvironment()
        {
            // The four channels cover each label case: all fields set, no name or environment,
            // disabled, and an entry with neither id nor name.
            ChannelCatalog catalog = Json.Deserialize<ChannelCatalog>(
                "{\"defaultChannel\":\"classic-live\",\"channels\":[" +
                "{\"id\":\"classic-live\",\"name\":\"Classic\",\"environment\":\"PTR\",\"levelCap\":60,\"enabled\":true}," +
                "{\"id\":\"tbc\",\"levelCap\":70,\"enabled\":true}," +
                "{\"id\":\"wotlk\",\"name\":\"Northrend\",\"environment\":\"BETA\",\"levelCap\":80,\"enabled\":false}," +
                "{\"enabled\":false}]}");

            // The expected labels show the name falling back to the id and then to Obdara, the
            // environment defaulting to LIVE, and a disabled channel showing COMING SOON with no
            // environment or level.
            Assert.Equal(new[] { "Classic  [PTR | Level 60]", "tbc  [LIVE | Level 70]", "Northrend  [COMING SOON]", "Obdara  [COMING SOON]" },
                catalog.channels.Select(c => c.ToString()));
        }

        [Fact]
        public void SettingsFileReplacesOnlyTheKeysItHolds()
        {
            // An empty object yields the type's defaults, and the second document sets only
            // clientRoot and musicVolume, so the other four values must match the first case.
            Assert.Equal(new object[] { null, "https://patch.launcher.example", "classic-live", true, 24, false }, ReadSettings("{}"));
            Assert.Equal(new object[] { "C:\\Games", "https://patch.launcher.example", "classic-live", true, 80, false },
                ReadSettings("{\"clientRoot\":\"C:\\\\Games\",\"musicVolume\":80}"));
        }

        private static object[] ReadSettings(string document)
        {
            LauncherSettings settings = Json.Deserialize<LauncherSettings>(document);
            return new object[] { settings.clientRoot, settings.patchBase, settings.selectedChannel, settings.musicAutoplay, settings.musicVolume, settings.minimizeOnPlay };
        }

        [Fact]
        public void DocumentsReadWithTheirKeysAsWritten()
        {
            Manifest manifest = Json.Deserialize<Manifest>("{\"channel\":\"classic-live\",\"version\":\"1.2.0\",\"levelCap\":60,\"files\":[{},{}]}");
            Assert.Equal("classic-live 1.2.0 60 2", manifest.channel + " " + manifest.version + " " + manifest.levelCap + " " + manifest.files.Count);

            RealmStatusFeed status = Json.Deserialize<RealmStatusFeed>(
                "{\"channels\":{\"classic-live\":{\"status\":\"online\",\"players\":12,\"totalOnline\":15,\"uptimeSeconds\":86400}}}");
            RealmStatusChannel live = status.channels["classic-live"];
            Assert.Equal("online 12 15 86400", live.status + " " + live.players + " " + live.totalOnline + " " + live.uptimeSeconds);
            // A key missing from the feed is missing from the dictionary, not filled with an empty
            // entry.
            Assert.False(status.channels.ContainsKey("tbc"));

            LauncherFeed feed = Json.Deserialize<LauncherFeed>("{\"clientVersion\":\"1.2.0\",\"notes\":[\"a\",\"b\"]}");
            Assert.Equal("1.2.0 a,b", feed.clientVersion + " " + string.Join(",", feed.notes));
        }
    }
}
