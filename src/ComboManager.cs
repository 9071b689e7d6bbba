/*
 * Shows a combo count as an x sprite plus one or two digit sprites, and plays or hides the combo
 * display.
 */
using UnityEngine;

public class ComboManager : MonoBehaviour {

	public GameObject comboObj;
	public SpriteRenderer x;
	public SpriteRenderer num1;
	public SpriteRenderer num2;
	public Sprite spriteX;
	public Sprite[] numbers;
	public Animation comboAnim;
	
	private int tenCount;
	private int oneCount;
	
	public void SetCombo( int combo )
	{
		// Counts under 2 clear every sprite; 47 shows numbers[4] then numbers[7]; 100 or more
		// leaves the sprites as they were.
		if( combo < 2 ){
			x.sprite = null;
			num1.sprite = null;
			num2.sprite = null;
		}else if( combo < 10 ){
			x.sprite = spriteX;
			num1.sprite = numbers[ combo ];
			num2.sprite = null;
		}else if( combo < 100 ){
			tenCount = combo / 10;
			oneCount = combo % 10;
			x.sprite = spriteX;
			num1.sprite = numbers[ tenCount ];
			num2.sprite = numbers[ oneCount ];
		}
	}
	
	public void PlayComboAnim()
	{
		comboAnim.Play();
	}

	public void KillComboEffect()
	{
		comboObj.SetActive( false );
	}
}
