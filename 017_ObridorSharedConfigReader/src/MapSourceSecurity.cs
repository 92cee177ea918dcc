namespace Obridor.Shared.ConfigReader
{
    /// <summary>
    /// The credentials prefix ("credentials:", the form MapSourceConfig and MapSourcesCollection
    /// take before a map source name) under which the local metadata search loads the map sources,
    /// so only those the user's roles allow are searched. The web caller sets it for its signed-in
    /// user; empty means the anonymous user, who sees only map sources without roles.
    /// </summary>
    public static class MapSourceSecurity
    {
        public static string MapSourcePrefix { get; set; } = string.Empty;
    }
}
