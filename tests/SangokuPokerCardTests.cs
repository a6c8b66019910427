using System.Collections.Generic;
using Xunit;

public class SangokuPokerCardTests
{
	// Suits: D diamond 0, C club 1, H heart 2, S spade 3. Ranks 0-12 are 3,4,...,10,J,Q,K,A,2.
	const int D = 0, C = 1, H = 2, S = 3;
	const int R3 = 0, R4 = 1, R5 = 2, R6 = 3, R7 = 4, R8 = 5, R9 = 6, R10 = 7, J = 8, Q = 9, K = 10, A = 11, R2 = 12;
	const byte JOKER = 52, SUPER = 53, NONE = 99;

	static byte Card(int Suit, int Rank) { return (byte)(Suit * 13 + Rank); }

	static readonly uint[] Damage = { 0, 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 };
	static readonly HitEffect[] Effects = new HitEffect[11];

	static byte[][] EmptyBoard()
	{
		byte[][] board = new byte[5][];
		for (int r = 0; r < 5; r++)
			board[r] = new byte[] { NONE, NONE, NONE, NONE, NONE };
		return board;
	}

	[Theory]
	[InlineData(SangokuNuts.AIPass, D*13+J, C*13+Q, H*13+K, S*13+A, D*13+R2)]         // J Q K A 2 is no straight
	[InlineData(SangokuNuts.OnePair, D*13+R3, C*13+R3, H*13+R7, S*13+R9, D*13+J)]
	[InlineData(SangokuNuts.TwoPair, D*13+R3, C*13+R3, D*13+R5, H*13+R5, D*13+J)]
	[InlineData(SangokuNuts.ThreeKind, D*13+R3, C*13+R3, JOKER, H*13+R7, S*13+R9)]
	[InlineData(SangokuNuts.Straight, D*13+A, C*13+R2, C*13+R3, D*13+R4, S*13+R5)]     // ace low
	[InlineData(SangokuNuts.Flush, D*13+R3, D*13+R6, D*13+R9, D*13+J, SUPER)]
	[InlineData(SangokuNuts.FullHouse, D*13+R3, C*13+R3, D*13+R5, H*13+R5, SUPER)]
	[InlineData(SangokuNuts.Superflush, D*13+K, C*13+K, H*13+K, S*13+K, D*13+R3)]
	[InlineData(SangokuNuts.StraightFlush, S*13+R3, S*13+R4, S*13+R5, S*13+R6, S*13+R7)]
	[InlineData(SangokuNuts.Royal, JOKER, SUPER, S*13+R10, S*13+J, S*13+Q)]        // the jokers make the highest straight
	[InlineData(SangokuNuts.FiveKind, D*13+K, C*13+K, H*13+K, S*13+K, JOKER)]
	[InlineData(SangokuNuts.AIPass, D*13+R3, C*13+R3, H*13+R3, S*13+R3, NONE)]      // an empty cell: no line
	public void LineHandIsRecognised(SangokuNuts Expected, int A1, int A2, int A3, int A4, int A5)
	{
		Assert.Equal(Expected, SangokuPokerCard.GetNuts(new byte[] { (byte)A1, (byte)A2, (byte)A3, (byte)A4, (byte)A5 }));
	}

	// Centre KKK on row 2 and column 0 waiting for its (2,0) cell: 5H on the left end of Row2
	// completes a full house on Column0, K S on the right end four kings.
	static byte[][] RowBoard()
	{
		byte[][] b = EmptyBoard();
		b[1][1] = Card(S, A); b[1][2] = Card(D, R7); b[1][3] = Card(C, R9);
		b[2][1] = Card(H, K); b[2][2] = Card(D, K); b[2][3] = Card(C, K);
		b[3][1] = Card(C, R4); b[3][2] = Card(H, Q); b[3][3] = Card(D, R6);
		b[0][0] = Card(D, R5); b[1][0] = Card(S, R5); b[3][0] = Card(H, R8); b[4][0] = Card(C, R8);
		return b;
	}

	[Theory]
	// Four kings worth 70: 5H (slot 1) left, KS (slot 0) right: 70 + 60.
	[InlineData(70u, 1, 0, SangokuNuts.Superflush)]
	// Four kings worth nothing: 5H left, 9H (slot 2) right: three kings 30 + full house 60.
	[InlineData(0u, 1, 2, SangokuNuts.ThreeKind)]
	public void AIPlaysTheMostDamagingMoveWithItsCombos(uint FourKindDamage, int Card1, int Card2, SangokuNuts Lead)
	{
		uint[] damage = (uint[])Damage.Clone();
		damage[(int)SangokuNuts.Superflush] = FourKindDamage;
		byte[][] board = RowBoard();
		byte[] hand = { Card(S, K), Card(H, R5), Card(H, R9), NONE };

		CardNuts ai = SangokuPokerCard.AI(board, hand, damage, Effects, false);

		Assert.Equal(FieldPlace.Row2, ai.Place);
		Assert.Equal(Lead, ai.Nuts);
		Assert.Equal(new[] { Card1, Card2 }, new[] { ai.Card1, ai.Card2 });
		Assert.Equal(new[] { Lead, SangokuNuts.FullHouse }, ai.Combos);
		Assert.Equal(new[] { FieldPlace.Row2, FieldPlace.Column0 }, ai.ComboPlace);
		// Rows left to right, columns bottom to top
		Assert.Equal(new List<byte> { hand[Card1], Card(H, K), Card(D, K), Card(C, K), hand[Card2] }, ai.ComboCard[0]);
		Assert.Equal(new List<byte> { Card(C, R8), Card(H, R8), hand[Card1], Card(S, R5), Card(D, R5) }, ai.ComboCard[1]);
		Assert.Equal(99, board[2][0]);

		// The player's evaluation of the same cards on the board agrees
		board[2][0] = hand[Card1];
		board[2][4] = hand[Card2];
		CardNuts player = SangokuPokerCard.Evaluate(board, 2, 4, 2, 0, false);
		Assert.Equal(FieldPlace.Row2, player.Place);
		Assert.Equal(ai.Combos, player.Combos);
		Assert.Equal(ai.ComboPlace, player.ComboPlace);
		Assert.Equal(ai.ComboCard, player.ComboCard);
	}

	// Only the RightTop ends (0,4) and (4,0) are free. Row0 waits for (0,4), Column0 for (4,0).
	static byte[][] DiagonalBoard(byte Centre31, byte Centre22, byte Centre13)
	{
		byte[][] b = EmptyBoard();
		for (int r = 1; r < 4; r++)
			for (int c = 1; c < 4; c++)
				b[r][c] = Card(C, R2);
		b[3][1] = Centre31; b[2][2] = Centre22; b[1][3] = Centre13;
		b[0][0] = Card(D, A); b[0][1] = Card(C, A); b[0][2] = Card(H, R7); b[0][3] = Card(S, R7);
		b[1][0] = Card(H, R2); b[2][0] = Card(H, R3); b[3][0] = Card(H, R4);
		return b;
	}

	[Fact]
	public void AIFillsTheDiagonalEndsWithTheRightSlots()
	{
		// 7D (slot 1) on (0,4) makes A A 7 7 7, 5C (slot 0) on (4,0) makes 5 4 3 2 A; the
		// diagonal 5C 5D 7C 9S 7D is two pair.
		byte[] hand = { Card(C, R5), Card(D, R7), NONE, NONE };
		CardNuts ai = SangokuPokerCard.AI(DiagonalBoard(Card(D, R5), Card(C, R7), Card(S, R9)), hand, Damage, Effects, false);

		Assert.Equal(FieldPlace.RightTop, ai.Place);
		Assert.Equal(1, ai.Card1);
		Assert.Equal(0, ai.Card2);
		Assert.Equal(new[] { SangokuNuts.TwoPair, SangokuNuts.FullHouse, SangokuNuts.Straight }, ai.Combos);
		Assert.Equal(new[] { FieldPlace.RightTop, FieldPlace.Row0, FieldPlace.Column0 }, ai.ComboPlace);
		Assert.Equal(new List<byte> { Card(C, R5), Card(D, R5), Card(C, R7), Card(S, R9), Card(D, R7) }, ai.ComboCard[0]);
		Assert.Equal(new List<byte> { Card(C, R5), Card(H, R4), Card(H, R3), Card(H, R2), Card(D, A) }, ai.ComboCard[2]);
	}

	[Fact]
	public void SnakeLetsAnEdgeHandLeadWhenThePlayedLineMakesNothing()
	{
		// The diagonal 5C 10S QC 3S 7D makes nothing, so only the snake plays.
		byte[] hand = { Card(C, R5), Card(D, R7), NONE, NONE };
		byte[][] board = DiagonalBoard(Card(S, R10), Card(C, Q), Card(S, R3));

		Assert.Equal(SangokuNuts.AIPass, SangokuPokerCard.AI(board, hand, Damage, Effects, false).Nuts);

		CardNuts snake = SangokuPokerCard.AI(board, hand, Damage, Effects, true);
		Assert.Equal(FieldPlace.RightTop, snake.Place);
		Assert.Equal(new[] { 1, 0 }, new[] { snake.Card1, snake.Card2 });
		Assert.Equal(SangokuNuts.FullHouse, snake.Nuts);
		Assert.Equal(new[] { SangokuNuts.FullHouse, SangokuNuts.Straight }, snake.Combos);
		Assert.Equal(new[] { FieldPlace.Row0, FieldPlace.Column0 }, snake.ComboPlace);
	}

	public static IEnumerable<object[]> PassCases()
	{
		// One card in hand
		yield return new object[] { RowBoard(), new byte[] { Card(S, K), NONE, NONE, NONE } };
		// No playable line has two free ends
		byte[][] full = RowBoard();
		for (int i = 0; i < 5; i++)
		{
			full[0][i] = full[i][0] = full[4][i] = full[i][4] = Card(S, R2);
		}
		yield return new object[] { full, new byte[] { Card(S, K), Card(H, R5), JOKER, NONE } };
	}

	[Theory]
	[MemberData(nameof(PassCases))]
	public void AIPassesWhenNoLineCanBeCompleted(byte[][] Board, byte[] Hand)
	{
		CardNuts ai = SangokuPokerCard.AI(Board, Hand, Damage, Effects, false);

		Assert.Equal(SangokuNuts.AIPass, ai.Nuts);
		Assert.Equal(new[] { SangokuNuts.AIPass }, ai.Combos);
		Assert.Single(ai.ComboPlace);
		Assert.Single(ai.ComboCard);
	}

	[Fact]
	public void ExChooseCardRanksTheLeastUsefulSlotLowest()
	{
		// 2C only joins moves that KS carries; the last slot is empty.
		byte[] hand = { Card(S, K), Card(H, R5), Card(C, R2), NONE };
		uint[] use = SangokuPokerCard.ExChooseCard(RowBoard(), hand, Damage, Effects, true);

		Assert.Equal(4, use.Length);
		Assert.True(use[3] >= 99999000);
		Assert.True(use[2] < use[0] && use[2] < use[1]);
		Assert.True(use[0] < 99999000 && use[1] < 99999000);
	}
}
