/*
 * Builds a game news record from a parsed key/value dictionary. Missing keys fall back to a
 * version of -1 and an empty id. Each entry under "banners" becomes one YellowboxConfiguration
 * whose Id is the entry's key.
 */
using System;
using System.Collections.Generic;

public class GameNewsConfiguration
{
    public int Version;
    public string Id;
    public List<YellowboxConfiguration> YellowBoxConfigs = new List<YellowboxConfiguration>();

    public GameNewsConfiguration( Dictionary<string, object> data )
    {
        Version = data.GetOrDefault<int>("version", -1);
        Id =      data.GetOrDefault<string>("id", string.Empty);

        //parse banners
        var banners = data.GetDictionary("banners");
        if(banners != null)
        {
            foreach(KeyValuePair<string,object> pair in banners)
            {
                // A value that is not a dictionary reaches the constructor as null through the
                // "as" cast.
                YellowboxConfiguration config = new YellowboxConfiguration(banners[pair.Key] as Dictionary<string,object>);
                config.Id = pair.Key;
                YellowBoxConfigs.Add(config);
            }
        }

    }
}
