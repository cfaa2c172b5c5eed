/*
 * Holds per-game room and player property key/value lists, loaded from JSON by
 * Data.PK_LoadPropertiesJson, and finds one game's set by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// 房间玩家的个人属性，Master和Player共有部分
/// </summary>
[Serializable]
public class PKGamePropertiesData
{
    public List<PKGameProperties> PKGamePropertiesList;

    /// <summary>
    /// 房间玩家的个人属性，Master和Player共有部分
    /// </summary>
    [Serializable]
    public class PKGameCommonProperties
    {
        public List<Property> room_Properties;
        public List<Property> player_Properties;
    }

    /// <summary>
    /// 房间玩家的个人属性，Master和Player共有部分
    /// </summary>
    [Serializable]
    public class PKGameProperties
    {
        public string game_id;
        public List<Property> room_properties;//房间玩家的个人属性，Master和Player共有部分
        public List<Property> player_properties;//房间玩家的个人属性，Master和Player共有部分
        public List<Property> master_player_properties;//房间房主的个人属性，Master独有部分
    }

    [Serializable]
    public class Property
    {
        public string key;
        public string value;
    }

    /// <summary>
    /// 从工具列表中查询游戏属性
    /// </summary>
    /// <param name="gameid"></param>
    /// <param name="gameProperties"></param>
    /// <returns></returns>
    public bool GetGameProperties(string gameid, out PKGameProperties gameProperties)
    {
        // Cleared first, so the out value is null on every path that returns false.
        gameProperties = null;

        // A null or empty list returns false without searching.
        if (this.PKGamePropertiesList != null && PKGamePropertiesList.Count > 0)
        {
            foreach (var item in PKGamePropertiesList)
            {
                // Linear search: the first entry with a matching game_id wins, and later
                // duplicates are ignored.
                if (gameid == item.game_id)
                {
                    gameProperties = item;
                    return true;
                }
            }
        }

        return false;
    }
}
