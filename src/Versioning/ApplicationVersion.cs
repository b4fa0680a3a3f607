namespace Tordalor.Versioning
{
    /// <summary>
    /// Version of this build, and the versions each save migration came with: a save last written
    /// by an older version than a migration's gets that migration.
    /// </summary>
    public static class ApplicationVersion
    {
        public const string buildVersionNumber = "1.3.0";
        public const string levelIdsMigrationVersion = "1.1.0";
        public const string levelRewardsMigrationVersion = "1.2.0";
    }
}
