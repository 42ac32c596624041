using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Renders one list item: whenever it is rendered, its label and GameObject name show mData's
/// string form, and clicking the button prints it.
/// </summary>
public class ItemRender : DynamicInfinityItem {
    public Text m_TxtName;
    public Button m_Btn;

    void Start() {
        m_Btn.onClick.AddListener(delegate () {
            print("Click " + mData.ToString());
        });
    }

    /// <summary>
    /// The base renderer runs first, then the label and object name are refreshed from mData.
    /// </summary>
    protected override void OnRenderer() {
        base.OnRenderer();
        m_TxtName.text = mData.ToString();
        gameObject.name = mData.ToString();
    }
}
