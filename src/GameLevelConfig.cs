/*
 * Plain data for one level: ring count, inner and outer ring radius, and the scene prefab name. A
 * root type holds the list of levels and is sent as a message parameter.
 */
using System.Collections.Generic;
using ZLMsg;

public class GameLevelConfig
{
    public int level { get; set; }
    public int ring_num { get; set; }
    public double ring_out_radius { get; set; }
    public double ring_in_radius { get; set; }
    public string colum_name { get; set; }
}

public class GameLevelConfigRoot : IMsgParam
{
    public List<GameLevelConfig> GameLevelConfig { get; set; }
}
