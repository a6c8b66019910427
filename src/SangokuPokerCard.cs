using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Poker rules of the 5x5 battle board. The board is read as board[row][col] (row 0 on top) and
/// 99 marks an empty cell or hand slot. A side plays two hand cards on the two empty ends of a
/// line through the centre (Row1-3, Column1-3, the two diagonals); every line that the two cards
/// fill up counts as a 5-card poker hand, jokers (52 and 53) wild.
/// </summary>
public static class SangokuPokerCard
{
	// Card id -> face: 0-51 are suit id/13 and rank id%13, 52 the joker and 53 the super joker
	// (both wild). Ranks 0-12 are the faces 3,4,...,10,J,Q,K,A,2 (CardGenerator's sheet).
	public static readonly SangokuCard[] CardMap = BuildCardMap();

	// Usefulness given by ExChooseCard to an empty hand slot; the Ex button only takes lower ones.
	public const uint EMPTY_SLOT = 99999999;

	private const byte EMPTY = 99;

	// The cells (row*5+col) of each FieldPlace line, in the order AttackAnimation walks them:
	// rows left to right, columns bottom to top, RightBottom (0,0)->(4,4), RightTop (4,0)->(0,4).
	private static readonly int[][] m_Lines = BuildLines();

	// The lines a side can play on, in the order the AI tries them.
	private static readonly FieldPlace[] m_PlayLines = {
		FieldPlace.Row1, FieldPlace.Row2, FieldPlace.Row3,
		FieldPlace.Column1, FieldPlace.Column2, FieldPlace.Column3,
		FieldPlace.RightBottom, FieldPlace.RightTop };

	// Rank masks of the ten straights, lowest first: A2345 (the ace plays low), 23456, ...,
	// 10JQKA; the last one is the royal straight.
	private static readonly int[] m_Straights = BuildStraights();

	private static SangokuCard[] BuildCardMap()
	{
		SangokuCard[] map = new SangokuCard[54];
		for(int i = 0; i < map.Length; i++)
		{
			map[i] = new SangokuCard(i);
		}
		return map;
	}

	private static int[][] BuildLines()
	{
		int[][] lines = new int[(int)FieldPlace.Max][];
		for(int i = 0; i < 5; i++)
		{
			lines[(int)FieldPlace.Row0 + i] = new int[5];
			lines[(int)FieldPlace.Column0 + i] = new int[5];
		}
		lines[(int)FieldPlace.RightBottom] = new int[5];
		lines[(int)FieldPlace.RightTop] = new int[5];
		for(int i = 0; i < 5; i++)
		{
			for(int k = 0; k < 5; k++)
			{
				lines[(int)FieldPlace.Row0 + i][k] = i * 5 + k;
				lines[(int)FieldPlace.Column0 + i][k] = (4 - k) * 5 + i;
			}
			lines[(int)FieldPlace.RightBottom][i] = i * 6;
			lines[(int)FieldPlace.RightTop][i] = (4 - i) * 5 + i;
		}
		return lines;
	}

	private static int[] BuildStraights()
	{
		// Face value v: 2 = 0, 3 = 1, ..., A = 12, so rank = (v + 12) % 13; v = -1 is the low ace.
		int[] masks = new int[10];
		for(int s = 0; s < 10; s++)
		{
			for(int k = 0; k < 5; k++)
			{
				int v = s - 1 + k;
				if(v < 0)
				{
					v = 12;
				}
				masks[s] |= 1 << ((v + 12) % 13);
			}
		}
		return masks;
	}

	/// <summary>
	/// The best hand of a 5-card line, each joker (52, 53) standing for any card. Anything but five
	/// card ids (an empty 99 among them) gives AIPass, which is also "no hand".
	/// </summary>
	public static SangokuNuts GetNuts(IList<byte> Cards)
	{
		if(Cards == null || Cards.Count != 5)
		{
			return SangokuNuts.AIPass;
		}

		int wild = 0;
		int suit = -1;
		bool oneSuit = true;
		bool distinct = true;
		int rankMask = 0;
		int[] count = new int[13];
		foreach(byte id in Cards)
		{
			if(id >= CardMap.Length)
			{
				return SangokuNuts.AIPass;
			}
			SangokuCard card = CardMap[id];
			if(card.wildCard)
			{
				wild++;
				continue;
			}
			if(count[card.rank]++ > 0)
			{
				distinct = false;
			}
			rankMask |= 1 << card.rank;
			if(suit < 0)
			{
				suit = card.suit;
			}
			else if(suit != card.suit)
			{
				oneSuit = false;
			}
		}

		// The two biggest groups of one rank.
		int most = 0, second = 0;
		for(int r = 0; r < 13; r++)
		{
			if(count[r] > most)
			{
				second = most;
				most = count[r];
			}
			else if(count[r] > second)
			{
				second = count[r];
			}
		}

		// The highest straight that holds every natural card; the jokers fill its gaps.
		int straight = -1;
		if(distinct)
		{
			for(int s = 0; s < m_Straights.Length; s++)
			{
				if((rankMask & ~m_Straights[s]) == 0)
				{
					straight = s;
				}
			}
		}

		if(most + wild >= 5)
			return SangokuNuts.FiveKind;
		if(oneSuit && straight == m_Straights.Length - 1)
			return SangokuNuts.Royal;
		if(oneSuit && straight >= 0)
			return SangokuNuts.StraightFlush;
		if(most + wild >= 4)
			return SangokuNuts.Superflush;
		if(System.Math.Max(0, 3 - most) + System.Math.Max(0, 2 - second) <= wild)
			return SangokuNuts.FullHouse;
		if(oneSuit)
			return SangokuNuts.Flush;
		if(straight >= 0)
			return SangokuNuts.Straight;
		if(most + wild >= 3)
			return SangokuNuts.ThreeKind;
		if(System.Math.Max(0, 2 - most) + System.Math.Max(0, 2 - second) <= wild)
			return SangokuNuts.TwoPair;
		if(most + wild >= 2)
			return SangokuNuts.OnePair;
		return SangokuNuts.AIPass;
	}

	/// <summary>
	/// The attack of two cards just placed at (Row1,Col1) and (Row2,Col2) of the board, which
	/// already holds them: for HandlePutCard, whose result goes to AttackAnimation when Nuts > 0.
	/// Place is the playable line (Row1-3, Column1-3, diagonals) whose two ends are these cells, Max
	/// if none. Combos/ComboPlace/ComboCard list the full lines through either cell that make a
	/// hand, index-aligned, cards in AttackAnimation's order. The placed line leads (Combos[0]) and
	/// must be a hand; with Snake (the surprise attack, effect slot 8) any other hand may lead
	/// instead, the best one. Nuts = Combos[0]; with no attack Nuts is AIPass and the lists hold
	/// one entry (AIPass, Place, the placed line's cards or none). Card1/Card2 stay 99.
	/// </summary>
	public static CardNuts Evaluate(byte[][] Board, int Row1, int Col1, int Row2, int Col2, bool Snake)
	{
		return Judge(Board, Row1 * 5 + Col1, Row2 * 5 + Col2, Snake);
	}

	/// <summary>
	/// The AI's move: two hand slots and a playable line whose two ends are empty, chosen for the
	/// most damage summed over every hand the move makes (see Evaluate; Snake as there), then
	/// the most hands with a hit effect, then the strongest hands. Card1 is the hand slot that goes
	/// to the top/left end ((0,c), (r,0), (0,0), or (0,4) for RightTop), Card2 to the other end.
	/// Nuts AIPass (0) = pass: no move makes a hand; Place is then Max and the lists hold one
	/// AIPass entry.
	/// </summary>
	public static CardNuts AI(byte[][] Board, byte[] Hand, uint[] Damage, HitEffect[] Effects, bool Snake)
	{
		return Search(Board, Hand, Damage, Effects, Snake, null);
	}

	/// <summary>
	/// How useful each hand slot is, for the Ex button that turns the least useful card into 53:
	/// the score of the best move (as AI) using that card, with the card's own face to break ties
	/// (jokers highest, then A, K, ..., 2). Empty slots get EMPTY_SLOT; the others stay below
	/// 99999000.
	/// </summary>
	public static uint[] ExChooseCard(byte[][] Board, byte[] Hand, uint[] Damage, HitEffect[] Effects, bool Snake)
	{
		long[] slotBest = new long[Hand.Length];
		Search(Board, Hand, Damage, Effects, Snake, slotBest);

		uint[] result = new uint[Hand.Length];
		for(int i = 0; i < Hand.Length; i++)
		{
			if(Hand[i] == EMPTY || Hand[i] >= CardMap.Length)
			{
				result[i] = EMPTY_SLOT;
				continue;
			}
			SangokuCard card = CardMap[Hand[i]];
			long face = card.wildCard ? 15 : (card.rank + 1) % 13 + 1;
			result[i] = (uint)System.Math.Min(slotBest[i] * 16 + face, 99998999L);
		}
		return result;
	}

	// Tries every move; returns the best as AI does and, when SlotBest is given, the best score
	// of the moves using each slot.
	private static CardNuts Search(byte[][] Board, byte[] Hand, uint[] Damage, HitEffect[] Effects, bool Snake,
		long[] SlotBest)
	{
		byte[][] work = new byte[5][];
		for(int r = 0; r < 5; r++)
		{
			work[r] = (byte[])Board[r].Clone();
		}

		CardNuts best = Judge(work, -1, -1, false);
		long bestScore = -1;
		foreach(FieldPlace place in m_PlayLines)
		{
			int[] line = m_Lines[(int)place];
			// The lower cell index is the top/left end.
			int end1 = System.Math.Min(line[0], line[4]);
			int end2 = System.Math.Max(line[0], line[4]);
			if(work[end1 / 5][end1 % 5] != EMPTY || work[end2 / 5][end2 % 5] != EMPTY)
			{
				continue;
			}
			for(int i = 0; i < Hand.Length; i++)
			{
				for(int j = 0; j < Hand.Length; j++)
				{
					if(i == j || Hand[i] == EMPTY || Hand[j] == EMPTY)
					{
						continue;
					}
					work[end1 / 5][end1 % 5] = Hand[i];
					work[end2 / 5][end2 % 5] = Hand[j];
					CardNuts move = Judge(work, end1, end2, Snake);
					work[end1 / 5][end1 % 5] = EMPTY;
					work[end2 / 5][end2 % 5] = EMPTY;
					if(move.Nuts == SangokuNuts.AIPass)
					{
						continue;
					}

					long score = Score(move, Damage, Effects);
					if(score > bestScore)
					{
						bestScore = score;
						best = move;
						best.Card1 = i;
						best.Card2 = j;
					}
					if(SlotBest != null)
					{
						SlotBest[i] = System.Math.Max(SlotBest[i], score);
						SlotBest[j] = System.Math.Max(SlotBest[j], score);
					}
				}
			}
		}
		return best;
	}

	// Summed damage first, then the number of damaging hands with a hit effect, then the hands.
	private static long Score(CardNuts Move, uint[] Damage, HitEffect[] Effects)
	{
		long damage = 0, effects = 0, hands = 0;
		foreach(SangokuNuts nuts in Move.Combos)
		{
			damage += Damage[(int)nuts];
			if(Damage[(int)nuts] > 0 && Effects[(int)nuts] != HitEffect.None)
			{
				effects++;
			}
			hands += (int)nuts;
		}
		return damage * 1000 + effects * 100 + hands;
	}

	// The attack of the cards at cells CellA and CellB (row*5+col, -1 = none); see Evaluate.
	private static CardNuts Judge(byte[][] Board, int CellA, int CellB, bool Snake)
	{
		CardNuts result = new CardNuts();
		foreach(FieldPlace place in m_PlayLines)
		{
			int[] line = m_Lines[(int)place];
			if((line[0] == CellA && line[4] == CellB) || (line[0] == CellB && line[4] == CellA))
			{
				result.Place = place;
			}
		}

		// Hands of the full lines through either cell, in FieldPlace order.
		int lead = -1;
		SangokuNuts[] hands = new SangokuNuts[(int)FieldPlace.Max];
		for(int p = 0; p < (int)FieldPlace.Max; p++)
		{
			if(System.Array.IndexOf(m_Lines[p], CellA) < 0 && System.Array.IndexOf(m_Lines[p], CellB) < 0)
			{
				continue;
			}
			hands[p] = GetNuts(LineCards(Board, p));
			if(Snake && hands[p] > SangokuNuts.AIPass && (lead < 0 || hands[p] > hands[lead]))
			{
				lead = p;
			}
		}
		if(result.Place != FieldPlace.Max && hands[(int)result.Place] > SangokuNuts.AIPass)
		{
			lead = (int)result.Place;
		}

		if(lead < 0)
		{
			result.Nuts = SangokuNuts.AIPass;
			result.Combos.Add(SangokuNuts.AIPass);
			result.ComboPlace.Add(result.Place);
			result.ComboCard.Add(result.Place == FieldPlace.Max ? new List<byte>() : LineCards(Board, (int)result.Place));
			return result;
		}

		result.Nuts = hands[lead];
		AddCombo(result, Board, lead, hands[lead]);
		for(int p = 0; p < (int)FieldPlace.Max; p++)
		{
			if(p != lead && hands[p] > SangokuNuts.AIPass)
			{
				AddCombo(result, Board, p, hands[p]);
			}
		}
		return result;
	}

	private static void AddCombo(CardNuts Result, byte[][] Board, int Place, SangokuNuts Nuts)
	{
		Result.Combos.Add(Nuts);
		Result.ComboPlace.Add((FieldPlace)Place);
		Result.ComboCard.Add(LineCards(Board, Place));
	}

	// The cards of a line in AttackAnimation's order; empty cells come back as 99.
	private static List<byte> LineCards(byte[][] Board, int Place)
	{
		List<byte> cards = new List<byte>(5);
		foreach(int cell in m_Lines[Place])
		{
			cards.Add(Board[cell / 5][cell % 5]);
		}
		return cards;
	}
}
