/*
 * Plain data for a player's save: money, two int values and several int lists, plus CloudData
 * pairing a player-data string with a last-update string.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData
{
    public int player_money;
    public List<int> player_liveries;

    public int player_upgrade_shd;
    public int player_buy_sdd;

    public List<int> player_velg;
    public List<int> player_bumper_depan;
    public List<int> player_bumper_belakang;
    public List<int> player_strobe;
    public List<int> player_klakson;
    public List<int> player_telolet;

}

class CloudData
{
    public string player_data;
    public string last_update;
}
