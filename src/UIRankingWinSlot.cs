/*
 * UI slot that shows one string by writing it into its Text component.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRankingWinSlot : MonoBehaviour
{
    public Text m_Text;
    public void Load(string text)
    {
        m_Text.text = text;
    }
}
