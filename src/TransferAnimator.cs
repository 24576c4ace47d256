using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Counts an amount over in ten ticks, a tenth of a second apart, then calls done.
/// </summary>
public class TransferAnimator : MonoBehaviour
{
	const int Ticks = 10;

	/// <summary>
	/// progress gets each tick's share (the shares add up to amount) and the whole amount.
	/// </summary>
	public void Transfer(int amount, Action<int, int> progress, Action done)
	{
		StartCoroutine(TransferInternal(amount, progress, done));
	}

	IEnumerator TransferInternal(int amount, Action<int, int> progress, Action done)
	{
		int moved = 0;
		for (int i = 1; i <= Ticks; i++)
		{
			yield return new WaitForSeconds(0.1f);
			int step = amount * i / Ticks - moved;
			moved += step;
			progress(step, amount);
		}
		done();
	}
}
