// Stands in for the DG.Tweening library: tweens of a transform's local position and sequences of
// them, moved by the engine stand-in's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {

	public delegate void TweenCallback ();

	public class Tween {

		internal static readonly List<Tween> running = new List<Tween> ();
		float _elapsed;
		internal float at;
		internal float duration;
		internal Transform target;
		internal Vector3 start;
		internal Vector3 end;
		internal TweenCallback callback;

		/// <summary>Jumps to the end and moves back from there.</summary>
		public Tween From () {
			Vector3 from = end;
			end = start;
			start = from;
			target.localPosition = from;
			return this;
		}

		// puts the tween where it is at that time of its run; true once it is over
		internal virtual bool Seek (float time) {
			if (callback != null) {
				callback ();
				return true;
			}
			float k = time / duration;
			target.localPosition = k < 1f ? start + (end - start) * k : end;
			return k >= 1f;
		}

		internal static void Tick (float step) {
			foreach (Tween tween in running.ToArray ()) {
				tween._elapsed += step;
				if (tween.Seek (tween._elapsed)) {
					running.Remove (tween);
				}
			}
		}
	}

	public class Sequence : Tween {

		readonly List<Tween> _items = new List<Tween> ();

		/// <summary>Runs the tween from that many seconds into the sequence.</summary>
		public Sequence Insert (float atPosition, Tween tween) {
			running.Remove (tween);
			tween.at = atPosition;
			duration = Math.Max (duration, atPosition + tween.duration);
			_items.Add (tween);
			return this;
		}

		/// <summary>Calls the callback once all that comes before it is over.</summary>
		public Sequence AppendCallback (TweenCallback callback) {
			_items.Add (new Tween { at = duration, callback = callback });
			return this;
		}

		/// <summary>Delays everything in the sequence.</summary>
		public Sequence PrependInterval (float interval) {
			foreach (Tween item in _items) {
				item.at += interval;
			}
			duration += interval;
			return this;
		}

		/// <summary>Starts the sequence.</summary>
		public void Play () => running.Add (this);

		internal override bool Seek (float time) {
			_items.RemoveAll (item => time >= item.at && item.Seek (time - item.at));
			return _items.Count == 0;
		}
	}

	public static class DOTween {

		/// <summary>A new, empty sequence.</summary>
		public static Sequence Sequence () => new Sequence ();
	}

	public static class ShortcutExtensions {

		/// <summary>Moves the local position to the end over the duration.</summary>
		public static Tween DOLocalMove (this Transform target, Vector3 endValue, float duration) {
			Tween tween = new Tween { target = target, start = target.localPosition, end = endValue, duration = duration };
			Tween.running.Add (tween);
			return tween;
		}
	}
}
