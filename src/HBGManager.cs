/*
 * Tracks which backgrounds the player may use and which one is selected, as an HBGState saved as
 * JSON in PlayerPrefsManager.Background. Index 0 (Normal) is always usable. For every other index,
 * lastTime holds either -1, meaning owned permanently, or a grant timestamp. A timestamped
 * background expires after NORMAL_DURATION whole days, or after TRY_DURATION days when granted as
 * a trial. The constructor loads the state and pads it; each later change re-saves the whole state
 * and raises onStateUpdated.
 */
using UnityEngine;
using System;

public class HBGManager : Singleton<HBGManager> {
	/** Events **/
	public event Action onStateUpdated;

	public enum Type {
        Normal = 0,
        Summer,
        MidAutumn,
        Autumn,
		School,
		LateAutumn,
        Halloween,
        Christmas,
        NewYear2020,
        ValentineDay,
        /// <summary>
        /// The numeric value of each type is its index into _types, lastTime and isTry;
        /// ReceiveBackground treats index 5 (LateAutumn) specially.
        /// </summary>
        LvYeMiaoZong

    }

	[Serializable]
	public class HBGState {
		/// <summary>
		/// Per-type grant time from DateTimeUtil.FromDateTime, or -1 for permanent; slot 0 is never
		/// written.
		/// </summary>
		public int[] lastTime;
		public bool[] isTry;
		public int bgIndex;
        /// <summary>
        /// Highest background index the player has looked at; it only ever increases.
        /// </summary>
        public int lookedMaxIndex;
	}

    public const int NORMAL_DURATION = 7;
    public const int TRY_DURATION = 1;

	/** Member **/
	private HBGState _state;
    private Type[] _types = new Type[] { Type.Normal, Type.Summer, Type.MidAutumn, Type.Autumn, Type.School, Type.LateAutumn, Type.Halloween, Type.Christmas ,Type.NewYear2020,Type.ValentineDay, Type.LvYeMiaoZong };
	
	public HBGState state {
		get { return this._state; }
	}

    public Type[] types
    {
        get { return this._types; }
    }

	/** Public Func **/
	public HBGManager() {
		this._Init ();
	}

	private void _Init() {
		var content = PlayerPrefsManager.Background;
		if (!string.IsNullOrEmpty (content)) {
			this._state = JsonUtility.FromJson<HBGState> (content);
		}
		if (this._state == null) {
            this._state = new HBGState
            {
                lastTime = new int[this._types.Length],
                isTry = new bool[this._types.Length],
                bgIndex = 0,
                lookedMaxIndex = 0
            };
		}

		if (this._state.lastTime == null) {
			this._state.lastTime = new int[this._types.Length];
		} else if (this._state.lastTime.Length < this._types.Length) {
			var current = this._state.lastTime;
			this._state.lastTime = new int[this._types.Length];
			
			for (var i = 0; i < current.Length; i++) {
				this._state.lastTime[i] = current[i];
			}
		}

		if (this._state.isTry == null) {
			this._state.isTry = new bool[this._types.Length];
		} else if (this._state.isTry.Length < this._types.Length) {
			var current = this._state.isTry;
			this._state.isTry = new bool[this._types.Length];
			
			for (var i = 0; i < current.Length; i++) {
				this._state.isTry[i] = current[i];
			}
		}
	}

	public int GetCurrentBackground() {
		// A selected background that has expired falls back to Normal without changing the saved
		// bgIndex.
		if (this.IsBackgroundEnable (this._state.bgIndex)) {
			return this._state.bgIndex;
		}

		return 0;
	}

	public bool IsBackgroundForever(int typeIndex) {
		if (typeIndex == 0) {
			return true;
		} else if (typeIndex < this._state.lastTime.Length) {
			return this._state.lastTime[typeIndex] == -1;
		}

		return false;
	}
	
	public bool IsBackgroundEnable(int typeIndex) {
		if (typeIndex == 0) {
			return true;
		} else if (typeIndex < this._state.lastTime.Length) {
			if (this._state.lastTime[typeIndex] == -1) {
				return true;
			}

			var lastTime = DateTimeUtil.ToDateTime(this._state.lastTime[typeIndex]);
			var now = Singleton<UnbiasedTime>.Instance.Now();

            // Only whole elapsed days count. A trial granted 23 hours ago has Days 0 and is still
            // enabled; after 24 hours Days is 1 and it has expired.
            if (this._state.isTry[typeIndex]) {
                return (now - lastTime).Days < TRY_DURATION;
            }

			return (now - lastTime).Days < NORMAL_DURATION;
		}

		return false;
	}

	/// <summary>
	/// Returns 0 for Normal, -1 for permanent and NORMAL_DURATION for an out-of-range index. A
	/// normal grant from 3 days 5 hours ago gives 7 − 3 = 4.
	/// </summary>
	public int GetLeftDays(int typeIndex) {
		if (typeIndex == 0) {
			return 0;
		} else if (typeIndex < this._state.lastTime.Length) {
			if (this._state.lastTime[typeIndex] == -1) {
				return -1;
			}
		
			var lastTime = DateTimeUtil.ToDateTime(this._state.lastTime[typeIndex]);
			var now =  Singleton<UnbiasedTime>.Instance.Now();

            if (this._state.isTry[typeIndex])
            {
                return Mathf.Max(0, TRY_DURATION - (now - lastTime).Days);
            }

			return Mathf.Max(0, NORMAL_DURATION - (now - lastTime).Days);
		}

		return NORMAL_DURATION;
	}

	public void ReceiveBackground(int typeIndex, bool isTry = false) {
		if (typeIndex > 0 && typeIndex < this._types.Length) {
            // Only index 5 becomes permanent, and only when received outside a trial. Every other
            // grant, including a trial of an already permanent background, replaces lastTime with
            // the current time.
            if (typeIndex == 5 && !isTry)
            {
                this._state.lastTime[typeIndex] = -1;
            }
            else {
                this._state.lastTime[typeIndex] = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
            }
            
            this._state.isTry[typeIndex] = isTry;

			PlayerPrefsManager.Background = JsonUtility.ToJson (this._state);

			if (this.onStateUpdated != null) {
				this.onStateUpdated ();
			}

            // Analytics event recording which background was received and whether it was a trial.
            TrackUtil.CustomEvent("receive_bg", typeIndex.ToString(), isTry ? "try" : "receive", string.Empty);
		}
	}

	public void ChangeBackground(int typeIndex) {
        // The chosen index is stored without checking that it is enabled; GetCurrentBackground
        // handles an expired choice.
        if (typeIndex >= 0 && typeIndex < this._types.Length)
        {
			this._state.bgIndex = typeIndex;
			
			PlayerPrefsManager.Background = JsonUtility.ToJson (this._state);

			if (this.onStateUpdated != null) {
				this.onStateUpdated ();
			}

            TrackUtil.CustomEvent("replace_bg", typeIndex.ToString(), string.Empty, string.Empty);
        }
	}

    public void TryChangeLookedMaxIndex(int typeIndex)
    {
        if (typeIndex > this._state.lookedMaxIndex) {
            this._state.lookedMaxIndex = typeIndex;

            PlayerPrefsManager.Background = JsonUtility.ToJson(this._state);

            if (this.onStateUpdated != null)
            {
                this.onStateUpdated();
            }
        }
    }
}
