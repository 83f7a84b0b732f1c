/*
 * Keeps a persistent copy of the game's LZMA-packed SQLite data and its JSON manifest up to date.
 * BeginUpdateData first seeds persistent storage from the bundled streaming assets when the
 * bundled version is newer, then starts GetServerVersion. That coroutine downloads the server
 * manifest, overwrites the local one, and starts DownloadDBFile when the server's data version is
 * higher. Every version comparison reads the "dataversion" field of a manifest through
 * GetVersionFromFile. DecompressFileLZMA turns each downloaded or copied .db file into the .sqlite
 * file beside it.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using SevenZip.Compression.LZMA;

public class DataUpdater : BaseAllSceneSingleton<DataUpdater>
{

    /// <summary>
    /// Starts as the bundled version in Start; becomes the downloaded manifest's version, or the
    /// bundled version again if the request fails.
    /// </summary>
    private int serverVersion;
    /// <summary>
    /// Set once the server check has finished, whether it succeeded or not.
    /// </summary>
    private bool serverVersionLoaded;

    void Start()
    {
        this.serverVersion = UpdateConfig.Version;
    }

    void Update()
    {

    }

    public void BeginUpdateData()
    {
        string versionStreamingPath = Path.Combine(Application.streamingAssetsPath, UpdateConfig.VersionFile);
        string versionPersistentPath = Path.Combine(Application.persistentDataPath, UpdateConfig.VersionFile);

        string dbStreamingPath = Path.Combine(Application.streamingAssetsPath, UpdateConfig.DBFile + ".db");
        string dbPersistentPath = Path.Combine(Application.persistentDataPath, UpdateConfig.DBFile + ".db");


        // On first run there is no persistent manifest, so the local version is 0; against a
        // bundled 100 the bundled data is copied.
        if (GetLocalVersion() < this.GetClientVersion())
        {
            CopyFile(dbStreamingPath, dbPersistentPath);
            DecompressFileLZMA(dbPersistentPath, Path.Combine(Application.persistentDataPath, UpdateConfig.DBFile + ".sqlite"));
            // The manifest is copied last, so if copying or decompressing throws, the old version
            // stays recorded and the next call tries again.
            CopyFile(versionStreamingPath, versionPersistentPath);
        }

        StartCoroutine(GetServerVersion());
    }

    public void CopyFile(string sourcePath, string targetPath)
    {

        // URL-style paths, such as Android's streaming assets inside the package, cannot be opened
        // with File and are read through WWW instead.
        if (sourcePath.Contains("://"))
        {

            WWW sourceFile = new WWW(sourcePath);

            // Spins on the calling thread until the request completes, so the copy is finished
            // before BeginUpdateData decompresses it.
            do
            {

            } while (!sourceFile.isDone);

            // On a request error nothing is written; a missing local source is likewise skipped
            // silently.
            if (string.IsNullOrEmpty(sourceFile.error))
            {
                File.WriteAllBytes(targetPath, sourceFile.bytes);
            }

        }
        else if (File.Exists(sourcePath))
        {
            File.Copy(sourcePath, targetPath, true);
        }
    }

    public int GetLocalVersion()
    {
        string versionPersistentPath = Path.Combine(Application.persistentDataPath, UpdateConfig.VersionFile);
        if (!File.Exists(versionPersistentPath))
        {
            return 0;
        }

        return GetVersionFromFile(versionPersistentPath);
    }

    public int GetClientVersion()
    {
        return UpdateConfig.Version;
    }

    public int GetVersionFromFile(string s)
    {

        using (StreamReader reader = File.OpenText(s))
        {
            string content = reader.ReadToEnd();

            MyJson.IJsonNode data = MyJson.Parse(content);

            int dataversion = data.GetDictItem("dataversion").AsInt();
            return dataversion;
        }

    }

    public IEnumerator GetServerVersion()
    {


        string targetPath = Path.Combine(Application.persistentDataPath, UpdateConfig.VersionFile);
        WWW sourceFile = new WWW(GetUrl());


        yield return sourceFile;
        while (!sourceFile.isDone)
        {
            yield return new WaitForSeconds(0.02f);
        }

        if (string.IsNullOrEmpty(sourceFile.error))
        {
            // Read before the manifest is overwritten, so the comparison is against the old local
            // version.
            int localVersion = GetLocalVersion();
            File.WriteAllBytes(targetPath, sourceFile.bytes);
            serverVersion = GetVersionFromFile(targetPath);
            if (serverVersion > localVersion)
            {
                StartCoroutine(DownloadDBFile());
            }

        }
        else
        {
            serverVersion = UpdateConfig.Version;
        }

        serverVersionLoaded = true;

    }

    public IEnumerator DownloadDBFile()
    {
        // GetUrl runs after the server manifest was saved, so its dataversion parameter now
        // carries the server's version.
        WWW sourceFile = new WWW(GetUrl());
        yield return sourceFile;
        while (!sourceFile.isDone)
        {
            yield return new WaitForSeconds(0.02f);
        }
        if (string.IsNullOrEmpty(sourceFile.error))
        {
            string zipfile = Path.Combine(Application.persistentDataPath, UpdateConfig.DBFile + ".db");

            File.WriteAllBytes(zipfile, sourceFile.bytes);

            DecompressFileLZMA(zipfile, Path.Combine(Application.persistentDataPath, UpdateConfig.DBFile + ".sqlite"));
        }
    }

    private string GetUrl()
    {
        return string.Format(UpdateConfig.URL + "?name=archeryclub&packagename={0}&chanal={1}&versioncode={2}&dataversion={3}",
          UpdateConfig.PackageName, GetChanal(), 100, GetLocalVersion());
    }

    private string GetChanal()
    {
        // Every non-Android platform, the editor included, reports "ios".
        if (Application.platform == RuntimePlatform.Android)
        {
            return "Google";
        }
        else
        {
            return "ios";
        }
    }

    static void DecompressFileLZMA(string inFile, string outFile)
    {
        Decoder decoder = new Decoder();

        using FileStream input = new FileStream(inFile, FileMode.Open);
        using FileStream output = new FileStream(outFile, FileMode.Create);

        // The stream starts with 5 bytes of LZMA coder properties, then an 8-byte uncompressed
        // length decoded with BitConverter, then the compressed data.
        byte[] properties = new byte[5];
        input.Read(properties, 0, 5);
        byte[] fileLengthBytes = new byte[8];
        input.Read(fileLengthBytes, 0, 8);

        long fileLength = BitConverter.ToInt64(fileLengthBytes, 0);
        decoder.SetDecoderProperties(properties);
        decoder.Code(input, output, input.Length, fileLength, null);
        output.Flush();
        output.Close();
        input.Close();
    }

}
