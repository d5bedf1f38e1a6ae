/*
 * Stores one player's progress as JSON at persistentDataPath/Saves/<sanitised player id>/Save.dat.
 * The nested GameSave holds level sessions waiting to upload, the ids of passed regions without
 * duplicates, and the user profile. AddGameSession and ClearGameSessions write to disk at once,
 * while LoadFromData changes only memory. Every path comes from GameStateMachine's current
 * Player.UniqueID, so the player id must be set before Exists, Load or Save can point at the right
 * file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class LocalGameSave
{
    [Serializable]
    private class GameSave
    {
        public List<DBLevelSession> LevelSessionsToUpload = new List<DBLevelSession>();
        public List<int> PassedRegions = new List<int>();
        public DBUserProfile Profile = new DBUserProfile();

        /// <summary>
        /// Ignores ids already present, so PassedRegions never holds the same id twice.
        /// </summary>
        public void SetRegionComplete(int id)
        {
            if(this.PassedRegions.Contains(id))
            {
                return;
            }

            this.PassedRegions.Add(id);
        }
    }

    private GameSave saveData = new GameSave();

    public LocalGameSave()
    {
        
    }

    public List<DBLevelSession> LevelSessions
    {
        get
        {
            return this.saveData.LevelSessionsToUpload;
        }
    }

    public DBUserProfile Profile
    {
        get
        {
            return this.saveData.Profile;
        }
        set
        {
            this.saveData.Profile = value;
        }
    }

    public List<int> PassedRegionIds
    {
        get
        {
            return this.saveData.PassedRegions;
        }
    }

    public void AddGameSession(DBLevelSession levelSession)
    {
        // Only a passed session marks a region complete, keyed by the session's LevelId; every
        // session, passed or not, is queued for upload.
        if(levelSession.Passed)
        {
            this.saveData.SetRegionComplete(levelSession.LevelId);
        }

        this.saveData.LevelSessionsToUpload.Add(levelSession);
        this.Save();
    }

    public void ClearGameSessions()
    {
        this.saveData.LevelSessionsToUpload.Clear();
        this.Save();
    }

    /// <summary>
    /// Replaces every dot with an underscore; for example, "first.last" becomes "first_last".
    /// </summary>
    private string SanitiseString(string str)
	{
        str = str.Replace('.', '_');

		return str;
	}

    private string SavesDir
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "Saves");
        }
    }

    private string ProfileDir
    {
        get
        {
            string id = SanitiseString(GameStateMachine.Instance.Player.UniqueID);
            return Path.Combine(this.SavesDir, id);
        }
    }

    private string SaveFile
    {
        get
        {
            return Path.Combine(this.ProfileDir, "Save.dat");
        }
    }

    public void Save()
    {
        // In offline mode nothing is written, but the in-memory changes remain.
        if (GameStateMachine.Instance.Player.IsOfflineMode)
        {
            return;
        }

        Debug.Log("Saving local data");

        if (!Directory.Exists(this.SavesDir))
        {
            Directory.CreateDirectory(this.SavesDir);
        }

        if(!Directory.Exists(this.ProfileDir))
        {
            Directory.CreateDirectory(this.ProfileDir);
        }

        // FileMode.Create truncates any existing file, so each save fully replaces the previous
        // one.
        using (FileStream stream = new FileStream(this.SaveFile, FileMode.Create, FileAccess.Write))
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                string json = JsonUtility.ToJson(this.saveData);
                writer.Write(json);
            }
        }
    }

    public bool Exists
    {
        get
        {
            Debug.Log("Check exists: " + this.SaveFile);

            return File.Exists(this.SaveFile);
        }
    }

    public void DeleteSave()
    {
        if(this.Exists)
        {
            File.Delete(this.SaveFile);
        }
    }

    public void Load()
    {
        Debug.Log("Loading local data...");

        if(!this.Exists)
        {
            Debug.Log("No save game exists...");
            return;
        }

        using (FileStream stream = new FileStream(this.SaveFile, FileMode.Open, FileAccess.Read))
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                string json = reader.ReadToEnd();
                Debug.Log("loaded json: " + json);
                // Replaces the whole in-memory save, discarding any sessions or regions that were
                // not yet written.
                this.saveData = JsonUtility.FromJson<GameSave>(json);
                Debug.Log("After load: " + this.saveData.LevelSessionsToUpload.Count);
            }
        }
    }

    /// <summary>
    /// Overwrites the profile and passed regions with the given data but keeps the queued sessions,
    /// and does not call Save.
    /// </summary>
    public void LoadFromData(DBSaveGameData data)
    {
        this.Profile = data.Profile;

        this.saveData.PassedRegions.Clear();
        for(int i = 0; i < data.CompletedRegions.Count; i++)
        {
            this.saveData.SetRegionComplete(data.CompletedRegions[i]);
        }
    }
}
