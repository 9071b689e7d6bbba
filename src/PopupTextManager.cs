/*
 * Holds the title, body and button text fields a popup fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupTextManager : MonoBehaviour {

  public Text titleText;
  public Text contentText;
  public Text button1Text;
  public Text button2Text;
  public Text button3Text;
}
