/*
 * Shows a bonus number as up to three digit sprites and replays its animation from the start.
 * isUse is set when a bonus is shown and cleared only by Reset.
 */
using UnityEngine;

public class BonusStat : MonoBehaviour
{
    public bool isUse = false;

    public Sprite[] numbers;
    public SpriteRenderer[] spriteRenderers;
    public Animator bonusAnimator;

    Color alphaColor = new Color(1,1,1,0);

    public void ShowBonus(int bonus)
    {
        isUse = true;
        bonusAnimator.Play("Bonus", -1, 0);

        // Values below 100 use two slots, tens then ones, and blank the third, so 7 shows as 0
        // then 7. numbers is indexed by digit, so it needs entries 0 to 9.
        if(bonus < 100)
        {
            int tempTen = bonus / 10;
            spriteRenderers[0].sprite = numbers[tempTen];

            int tempOne = bonus % 10;
            spriteRenderers[1].sprite = numbers[tempOne];
            
            spriteRenderers[2].sprite = null;
        }
        else
        {
            // Example: 345 gives 345 / 100 = 3, then (345 - 300) / 10 = 4, then 345 % 10 = 5.
            int tempHundread = bonus / 100;
            spriteRenderers[0].sprite = numbers[tempHundread];

            int tempTen = (bonus - tempHundread * 100) /10;
            spriteRenderers[1].sprite = numbers[tempTen];

            int tempOne = bonus % 10;
            spriteRenderers[2].sprite = numbers[tempOne];
        }
    }

    public void Reset()
    {
        isUse = false;
    }
}
