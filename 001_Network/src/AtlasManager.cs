/*
 * Registers a singleton through PluginUtility when the type is first used, and exposes the live
 * component as instance.
 */
using UnityEngine;


public class AtlasManager : AbstractAtlasManager
{
    static AtlasManager()
    {
        PluginUtility.CreateSinglton<AtlasManager>();
    }
    public static AtlasManager instance { get; set; }

    void Awake()
    {
        instance = this;
    }
}
