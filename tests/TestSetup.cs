using System;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Frames
{
	// Runs frames until Done holds or the simulated seconds pass; says whether it holds.
	public static bool RunUntil(Func<bool> Done, float Seconds)
	{
		for (int i = 0; i < Seconds * 30 && !Done(); i++)
		{
			Engine.Step();
		}
		return Done();
	}
}
