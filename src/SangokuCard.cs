/*
 * Decodes a card number: 0-51 give suit Value/13 and rank Value%13, so 27 gives suit 2, rank 1; 52
 * gives wild suit 4, rank 13.
 */
using UnityEngine;

public class SangokuCard
{
    public int suit;
    public int rank;
    public bool wildCard;

    public SangokuCard(int Value)
    {
        if (Value > 51)
        {
            suit = Value - 48;
            rank = 13;
            wildCard = true;
        }
        else
        {
            suit = Value / 13;
            rank = Value % 13;
            wildCard = false;
        }
    }
}
