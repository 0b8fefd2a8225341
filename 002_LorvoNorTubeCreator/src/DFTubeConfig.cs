/*
 * Holds the tube tool's editor settings and moves them to and from a JSON file at configPath
 * through LorvoNorUtil. Load reads a separate instance, warns in a dialog when its version string
 * is not in compatibleVersions, and then copies its fields onto this one. Save stamps the current
 * version before writing. Copy skips configPath and compatibleVersions, so those stay as this
 * instance built them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using UnityEngine;
using UnityEditor;

namespace LorvoNor.TubeCreator
{
    [Serializable()]
    public class DFTubeConfig
    {
        // NOTE: [compatibleVersions] can not serialize, so convert to new instance.
        [NonSerialized]
        public const string CURRENT_VERSION = "1.0";
        [NonSerialized]
        public static string appName = "TubeCreator";
        [NonSerialized]
        public string configPath = "Assets/" + appName + "/Config.json";
        [NonSerialized]
        public string[] compatibleVersions = { "1.0" };

        public string version = CURRENT_VERSION;
        // GameObject name.
        public string objectName = "Tube";
        // Object(child object of objectName) name.
        public string meshName = "Mesh";
        public string colliderName = "Collider";
        // Prefab folder name.
        public string prefabFolder = "Assets/Prefabs";
        // Maximum number of prefabs number. (0 - 99999)
        public int maxPrefabCount = 99999;
        public string presetPath = "Assets/" + appName + "/Data/Default.json";
        [NonSerialized]
        public string presetExtension = "json";
        // Maximum number of presets number. (0 - 999)
        public int maxPresetCount = 999;
        // Mesh prefab height division number.
        public int maxDivisionHeight = 50;
        // Mesh prefab outer surface(radius) division number.
        public int maxDivisionSide = 50;

        public void UpdateVersion()
        {
            version = CURRENT_VERSION;
        }

        public bool IsCompatibleVersion()
        {
            bool isCompatible = false;

            var list = new List<string>(compatibleVersions);
            // An exact, case-sensitive string match: "1.0" passes, while "1.00" fails.
            if (list.Contains(version))
            {
                isCompatible = true;
            }
            return isCompatible;
        }

        public void Copy(DFTubeConfig src)
        {
            version = src.version;
            objectName = src.objectName;
            meshName = src.meshName;
            colliderName = src.colliderName;
            prefabFolder = src.prefabFolder;
            maxPrefabCount = src.maxPrefabCount;
            presetPath = src.presetPath;
            presetExtension = src.presetExtension;
            maxPresetCount = src.maxPresetCount;
            maxDivisionHeight = src.maxDivisionHeight;
            maxDivisionSide = src.maxDivisionSide;
        }

        public bool Save()
        {
            bool isSaved = false;
            // Stamping before writing means a file loaded with an older version is rewritten as
            // CURRENT_VERSION, so the next Load no longer warns.
            UpdateVersion();
            isSaved = LorvoNorUtil.SaveJson(configPath, this);
            return isSaved;
        }

        public bool Load()
        {
            bool isLoaded = false;
            DFTubeConfig loadedConfig = LorvoNorUtil.LoadJson<DFTubeConfig>(configPath, "presetPath");
            // A null result leaves every current value untouched, and Load returns false.
            if (loadedConfig != null)
            {
                if (!loadedConfig.IsCompatibleVersion())
                {
                    EditorUtility.DisplayDialog(appName, "This file may be incompatible version:\n" + "'" + configPath + "'", "OK");
                }
                // An incompatible file is still applied; the dialog only warns, and Load still
                // returns true.
                Copy(loadedConfig);
                isLoaded = true;
            }
            return isLoaded;
        }
}
}
