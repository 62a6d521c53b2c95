/*
 * Interface for a tweened value: a duration, a time-scale flag, a per-step setter and a target
 * validity check.
 */
using TMPro;
using UnityEngine;

namespace TMPro
{
	// ReSharper disable once InconsistentNaming
	interface IZenmevelTweenValue
	{
		void TweenValue(float floatPercentage);
		bool ignoreTimeScale { get; }
		float duration { get; }
		bool ValidTarget();
	}
}
