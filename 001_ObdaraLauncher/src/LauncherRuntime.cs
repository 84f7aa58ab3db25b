/*
 * Plain data shapes for the launcher: a patch manifest, a catalog of channels, a news feed,
 * per-channel realm status and the user's settings. The types do no validation, so any string or
 * list may be null and any int may be zero. Only ChannelDefinition adds behaviour, by building its
 * picker label, and only LauncherSettings fills in defaults when it is constructed.
 */
using System.Collections.Generic;
using System.Globalization;

namespace ObdaraLauncher
{
    public sealed class Manifest
    {
        public string product { get; set; }
        public string channel { get; set; }
        public string version { get; set; }
        public string generatedUtc { get; set; }
        public string baseUrl { get; set; }
        public string realmlist { get; set; }
        public string displayName { get; set; }
        public string environment { get; set; }
        public int levelCap { get; set; }
        public List<ManifestEntry> files { get; set; }
    }

    public sealed class ManifestEntry
    {
    }

    public sealed class ChannelCatalog
    {
        public string product { get; set; }
        public int launcherApiVersion { get; set; }
        public string defaultChannel { get; set; }
        public List<ChannelDefinition> channels { get; set; }
    }

    public sealed class ChannelDefinition
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string environment { get; set; }
        public int levelCap { get; set; }
        public string machine { get; set; }
        public bool enabled { get; set; }
        public string manifest { get; set; }
        public string realmHost { get; set; }
        /// <summary>
        /// The host and port are kept in separate fields, and an entry that never sets the port
        /// leaves it at zero.
        /// </summary>
        public int realmPort { get; set; }

        /// <summary>
        /// Label for the channel picker. A null name falls back to id, then to "Obdara", so a
        /// catalog entry with neither still renders.
        /// </summary>
        public override string ToString()
        {
            // Disabled channels get only the COMING SOON tag, so their environment and level cap
            // never appear in the label.
            if (!this.enabled)
                return (this.name ?? this.id ?? "Obdara") + "  [COMING SOON]";
            // Enabled channels show their environment, with LIVE when it is null, and the level
            // cap formatted with the invariant culture so locale settings never change the digits.
            // For example, name "Classic", a null environment and levelCap 60 give "Classic  [LIVE
            // | Level 60]".
            return (this.name ?? this.id ?? "Obdara") + "  [" + (this.environment ?? "LIVE") + " | Level " + this.levelCap.ToString(CultureInfo.InvariantCulture) + "]";
        }
    }

    public sealed class LauncherFeed
    {
        public string title { get; set; }
        public string clientVersion { get; set; }
        public string updatedUtc { get; set; }
        public List<string> notes { get; set; }
        public string status { get; set; }
        public string message { get; set; }
    }

    public sealed class RealmStatusFeed
    {
        public string product { get; set; }
        public string generatedUtc { get; set; }
        /// <summary>
        /// Status is looked up by string key, and the dictionary itself is null when nothing sets
        /// it.
        /// </summary>
        public Dictionary<string, RealmStatusChannel> channels { get; set; }
    }

    public sealed class RealmStatusChannel
    {
        public string status { get; set; }
        public int players { get; set; }
        public int bots { get; set; }
        public int totalOnline { get; set; }
        public int maxPlayers { get; set; }
        public long uptimeSeconds { get; set; }
        public string message { get; set; }
    }

    public sealed class LauncherSettings
    {
        public string clientRoot { get; set; }
        public string patchBase { get; set; }
        public string selectedChannel { get; set; }
        public bool musicAutoplay { get; set; }
        public int musicVolume { get; set; }
        public bool minimizeOnPlay { get; set; }

        /// <summary>
        /// These defaults hold only for objects built through this constructor. clientRoot gets no
        /// default and starts null, so callers must handle a missing client path.
        /// </summary>
        public LauncherSettings()
        {
            patchBase = "https://patch.launcher.example";
            selectedChannel = "classic-live";
            musicAutoplay = true;
            musicVolume = 24;
            minimizeOnPlay = false;
        }
    }

}
