// A plain stand-in for TextMeshPro, not TextMeshPro: a text and a dropdown's value.
using UnityEngine;

namespace TMPro;

public class TMP_Text : MonoBehaviour
{
    public string text;
}

public class TextMeshProUGUI : TMP_Text { }

public class TMP_Dropdown : MonoBehaviour
{
    public int value;
}
