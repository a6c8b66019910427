/*
 * Data holders for hand evaluation. CardAndNut records a flush suit and straight rank sets.
 * CardNuts records a best hand and its place, alternative combos with their places and card lists,
 * and two extra card values.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardAndNut
{
    public int FlushSuit;
    public List<int[]> StraightRank;

    public CardAndNut()
    {
        FlushSuit = -1;
        StraightRank = new List<int[]>();
    }
}

public class CardNuts
{
    public SangokuNuts Nuts;
    public List<SangokuNuts> Combos;
    public List<FieldPlace> ComboPlace;
    public List<List<byte>> ComboCard;
    public FieldPlace Place;

    //只有當加上寶物紅心Q或黑桃J時，會紀錄第6、7張hold card的Value值。
    //當我們有兩個寶物，最小最大牌的排列組合當中，會因為有寶物，而可能一次就有複數種組合的nut，會分別標記不同的組合方式。
    public int Card1;
    public int Card2;

    public CardNuts()
    {
        Nuts = SangokuNuts.MAX;
        Combos = new List<SangokuNuts>();
        ComboPlace = new List<FieldPlace>();
        ComboCard = new List<List<byte>>();
        Place = FieldPlace.Max;
        // 99 stays in Card1 and Card2 unless a treasure card value is recorded.
        Card1 = 99;
        Card2 = 99;
    }
}
