/*
 * Keeps two experience tracks, plant and shop, each with an exp total and a level, saved as JSON
 * under PlayerPrefsExt key "Business". Threshold lists come from the BLevelData table. _Init loads
 * the bundled copy and the save, and LoadFromCache then replaces the thresholds from the CDN when
 * that read succeeds. Both lists are sorted ascending, and level L means exp has reached threshold
 * L−1. The Inc methods add exp, move the level up, cap exp at the last threshold, save and raise
 * onStateUpdated. The progress methods turn the same numbers into a fraction and a text for
 * display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HBusinessManager : Singleton<HBusinessManager> 
{
    [Serializable]
    public class HBLevelData
    {
        public int level;
        public int expPlant;
        public int expShop;
    }

    [Serializable]
    public class HAllBLevelData
    {
        public HBLevelData[] all;
    }

    [Serializable]
    public class HBusinessState {
	    public int plantExp;
	    public int plantLevel;
	    public int shopExp;
	    public int shopLevel;
    }

    /** Member **/
    private List<int> _expPlant;
    private List<int> _expShop;
    private HBusinessState _states;
    private const string DB_KEY = "Business";
	
    /** Public Func **/
    public event Action onStateUpdated;
	
    public int plantExp {
	    get { return this._states.plantExp; }
    }

    public int plantLevel {
	    get { return this._states.plantLevel; }
    }

    public int shopExp {
	    get { return this._states.shopExp; }
    }

    public int shopLevel {
	    get { return this._states.shopLevel; }
    }
    
    private void _Init() {
	    var asset = Resources.Load("Table/BLevelData") as TextAsset;

	    if (asset != null) {
		    var obj = JsonUtility.FromJson<HAllBLevelData> (asset.text);
		    this._BuildLevelData(obj.all);
	    }
	    var content = PlayerPrefsExt.GetString(DB_KEY);
	    if (!string.IsNullOrEmpty (content)) {
		    this._states = JsonUtility.FromJson<HBusinessState> (content);
	    }

	    if (this._states == null) {
		    this._states = new HBusinessState {
			    plantExp = 0,
			    plantLevel = 1,
			    shopExp = 0,
			    shopLevel = 1
		    };
	    }
    }

    /// <summary>
    /// Rebuilds both lists from scratch, so the CDN data fully replaces the bundled thresholds.
    /// </summary>
    private void _BuildLevelData(HBLevelData[] all)
    {
	    this._expPlant = new List<int>();
	    this._expShop = new List<int>();
	
	    for (var i = 0; i < all.Length; i++)
	    {
		    if (all[i].expPlant >= 0)
		    {
			    this._expPlant.Add(all[i].expPlant);
		    }
            
		    if (all[i].expShop >= 0)
		    {
			    this._expShop.Add(all[i].expShop);
		    }
	    }
	
	    // Sorting lets the level search below rely on ascending order whatever the row order in
	    // the table.
	    this._expPlant.Sort();
	    this._expShop.Sort();
    }

    public IEnumerator LoadFromCache()
    {
	    this._Init ();

	    var isLoading = true;
	    SingletonMono<HCDNManager>.Instance.ReadFile<HAllBLevelData>("BLevelData.json", (bool isSuccess, HAllBLevelData data) => {
		    if (isSuccess) {
			    this._BuildLevelData(data.all);
		    }

		    isLoading = false;
	    });
	    while (isLoading) {
		    yield return null;
	    }
    }

    public void IncPlantExp(int value)
    {
	    this._states.plantExp += value;

	    var lastPlantLevel = this._states.plantLevel;
	    
	    // Already at the top level, so the level stays unchanged and only the cap below applies.
	    if (this._states.plantLevel >= _expPlant.Count)
	    {
	    }
	    else if (this._states.plantExp >= this._expPlant[this._expPlant.Count - 1])
	    {
		    this._states.plantLevel = this._expPlant.Count;
	    }
	    else
	    {

		    // The search starts at the current level and only moves up. With [0,100,250,500],
		    // level 1 and exp 260, it matches 250 ≤ 260 < 500 at i=2, giving level 3. If exp falls
		    // below the current threshold, nothing matches and the level stays.
		    for (var i = this._states.plantLevel - 1; i < this._expPlant.Count - 1; i++)
		    {
			    if (this._states.plantExp >= this._expPlant[i] && this._states.plantExp < this._expPlant[i + 1])
			    {
				    this._states.plantLevel = i + 1;
				    break;
			    }
		    }
	    }

	    // Caps exp at the last threshold: with [0,100,250,500], 600 becomes 500.
	    if (this._states.plantExp > this._expPlant[this._expPlant.Count - 1])
	    {
		    this._states.plantExp = this._expPlant[this._expPlant.Count - 1];
	    }
	    
	    this._RecordState();
	    // Analytics fire only when the level actually rose.
	    if (lastPlantLevel < this._states.plantLevel)
	    {
		    TrackUtil.CustomEvent("newgarden_plant", "plantfrequency_rank", string.Empty, string.Empty);	//花店种类升级
	    }
    }

    public float GetPlantExpProgress()
    {
	    if (this.plantLevel < 1)
	    {
		    return 0f;
	    }
	    if (this.plantLevel >= this._expPlant.Count)
	    {
		    return 1f;
	    }
	    // Fraction between the current and next thresholds. With [0,100,250,500], level 2 and exp
	    // 160 give (160−100)/(250−100) = 0.4.
	    return ((float) (this._states.plantExp - this._expPlant[this.plantLevel - 1])) / (this._expPlant[this.plantLevel] - this._expPlant[this.plantLevel - 1]);
    }

    public string GetPlantExpProgressText()
    {
	    if (this.plantLevel < 1)
	    {
		    // The text shows exp over the next threshold, such as 160/250, or over the last
		    // threshold once the track is at its top level.
		    return "0/" + this._expPlant[0];
	    }
	    if (this.plantLevel >= this._expPlant.Count)
	    {
		    return this._states.plantExp + "/" + this._expPlant[this._expPlant.Count - 1];
	    }
	    return this._states.plantExp + "/" + this._expPlant[this.plantLevel];
    }
    
    public void IncShopExp(int value)
    {
	    var lastShopLevel = this._states.shopLevel;
	    this._states.shopExp += value;
	    
	    // Same level rules as IncPlantExp, applied to the shop thresholds.
	    if (this._states.shopLevel >= this._expShop.Count)
	    {
	    }
	    else if (this._states.shopExp >= this._expShop[this._expShop.Count - 1])
	    {
		    this._states.shopLevel = this._expShop.Count;
	    }
	    else
	    {
		    for (var i = this._states.shopLevel - 1; i < this._expShop.Count - 1; i++)
		    {
			    if (this._states.shopExp >= this._expShop[i] && this._states.shopExp < this._expShop[i + 1])
			    {
				    this._states.shopLevel = i + 1;
				    break;
			    }
		    }
	    }
	    if (this._states.shopExp > this._expShop[this._expShop.Count - 1])
	    {
		    this._states.shopExp = this._expShop[this._expShop.Count - 1];
	    }

	    this._RecordState();
	    if (lastShopLevel < this._states.shopLevel)
	    {
		    TrackUtil.CustomEvent("flowershop", "flowershop_rank", string.Empty, string.Empty);
	    }
    }

    public float GetShopExpProgress()
    {
	    if (this.shopLevel < 1)
	    {
		    return 0f;
	    }
	    if (this.shopLevel >= this._expShop.Count)
	    {
		    return 1f;
	    }
	    // Same fraction as the plant track, computed with the shop thresholds.
	    return ((float) (this._states.shopExp - this._expShop[this.shopLevel - 1])) / (this._expShop[this.shopLevel] - this._expShop[this.shopLevel - 1]);
    }

    public string GetShopExpProgressText()
    {
	    if (this.shopLevel < 1)
	    {
		    return "0/" + this._expShop[0];
	    }
	    if (this.shopLevel >= this._expShop.Count)
	    {
		    return this._states.shopExp + "/" + this._expShop[this._expShop.Count - 1];
	    }
	    return this._states.shopExp + "/" + this._expShop[this.shopLevel];
    }

    /// <summary>
    /// Writes the state, calls PlayerPrefsExt.Save, and only then notifies listeners.
    /// </summary>
    private void _RecordState() {
	    PlayerPrefsExt.SetString(DB_KEY, JsonUtility.ToJson(this._states));
	    PlayerPrefsExt.Save();

	    if (this.onStateUpdated != null) {
		    this.onStateUpdated();
	    }
    }
}
