/*
 * Plain data holders: a board cell position with its piece type, one level's configuration, and
 * the player's saved progress with per-level records.
 */
using System.Collections.Generic;

public class CoordinateData {

    public int row;
    public int col;
    /// <summary>
    /// Left at 0 by the constructor; GenSquareBullets sets it to the piece value written at that
    /// cell.
    /// </summary>
    public int type;

    public CoordinateData(int _row, int _col) {
        this.row = _row;
        this.col = _col;
    }
    
}


#region CountryData

public class CountryData {
    // 序号
    public int order;
    // 资源
    public int rscIndex;

    public string element;
    // 行列信息
    public int maxRow;
    public int maxCol;
    // 兵数量
    public int troopAmount;
    // 机关数量
    public int trapAmount;
    // 时间限制
    public int limitTime;   // 简单模式
    public int limitTimeHard;   // 困难模式
    // 季节信息
    public int season;
    // 分布信息
    public int x;
    public int y;
}
#endregion


#region PlayerInfo
public class PlayerInfo {
    public string id;
    public string deviceModel;
    public string deviceName;
    public int coin;
    public int heart;
    public int maxHearts;
    /// <summary>
    /// -1 means no level passed yet; otherwise it is the order of the last level passed, so the
    /// next level is this plus one.
    /// </summary>
    public int normalPassed;
    public int hardPassed;
    public Dictionary<string, int> normalRecords;
    public Dictionary<string, int> hardRecords;
    public Dictionary<string, List<Record>> allRecords = new Dictionary<string, List<Record>>();
}

public class Record{
    public int order;
    public int time;
    public int steps;
    public bool isHardMode;
    public bool isComplete;
    public int ratio;
}
#endregion
