/*
 * Holds scene references for one exchange entry's widgets; it has no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExchangeItem : MonoBehaviour
{
    public Text textName;
    public Slider progressBar;
    public Text progressValue;
    public Image imgIcon;
    public Button btnExchange;
}
