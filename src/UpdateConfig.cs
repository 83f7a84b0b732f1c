/*
 * Static settings shared by the updater: file names, package name, bundled data version and
 * request endpoint.
 */
using UnityEngine;

public class UpdateConfig {


    public static readonly string VersionFile = "manifest.json";

    public static readonly string DBFile = "Archery_config";

    public static readonly string PackageName = "com.archer.championshoot";
    /// <summary>
    /// Compared with the persistent manifest's version to decide whether bundled data must be
    /// copied.
    /// </summary>
    public static int Version = 100;
    public static string URL = "http://203.0.113.15/request.php";

}
