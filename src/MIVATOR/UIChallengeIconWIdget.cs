/*
 * Shows one challenge icon on the Image component of its own GameObject. The first SetIcon
 * overload turns a challenge type and result into an IconLookup value. The second overload maps
 * that value to one of the sprites assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

using static MIVATOR.StoryManagerCoreClasses;

namespace MIVATOR
{
public class UIChallengeIconWIdget : MonoBehaviour
{
    [System.Serializable]
    public enum IconLookup
    {
        Base,
        TryAgain,
        Preview,
        MedalBlank,
        Bronze,
        Silver,
        Gold,
        Platinum,
        Reverse,
        Trick,
        Xtreme
    }

    public Sprite ChallengeIcon_Base;

    public Sprite ChallengeIcon_TryAgain;

    public Sprite ChallengeIcon_Preview;

    public Sprite ChallengeIcon_MedalBlank;
    public Sprite ChallengeIcon_Bronze;
    public Sprite ChallengeIcon_Silver;
    public Sprite ChallengeIcon_Gold;
    public Sprite ChallengeIcon_Platinum;
    public Sprite ChallengeIcon_Reverse;
    public Sprite ChallengeIcon_Trick;
    public Sprite ChallengeIcon_Xtreme;

    /// <summary>
    /// For Time and Reverse, a result of None gives TryAgain and Bronze through Platinum give the
    /// matching medal; any other result, such as Complete, stays at Base. Trick, Xtreme and Preview
    /// always get their own icon, whatever the result. Any other type gets Base. A Reverse
    /// challenge shows a medal here, so IconLookup.Reverse and MedalBlank can only be reached by
    /// calling the second overload directly.
    /// </summary>
    public void SetIcon( StoryManagerCoreClasses.ChallengeTypes challengeTypeVar, ChallengeTypeParameter paramsVar = ChallengeTypeParameter.None)
    {
        UIChallengeIconWIdget.IconLookup lookupVar = IconLookup.Base;

        if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Time || challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Reverse)
        {
            if(paramsVar == ChallengeTypeParameter.None)
            {
                lookupVar = IconLookup.TryAgain;
            }
            else if (paramsVar == ChallengeTypeParameter.Bronze)
            {
                lookupVar = IconLookup.Bronze;
            }
            else if (paramsVar == ChallengeTypeParameter.Silver)
            {
                lookupVar = IconLookup.Silver;
            }
            else if (paramsVar == ChallengeTypeParameter.Gold)
            {
                lookupVar = IconLookup.Gold;
            }
            else if (paramsVar == ChallengeTypeParameter.Platinum)
            {
                lookupVar = IconLookup.Platinum;
            }
        }
        else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Trick)
        {
            lookupVar = IconLookup.Trick;
        }
        else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Xtreme)
        {
            lookupVar = IconLookup.Xtreme;
        }
        else if (challengeTypeVar == StoryManagerCoreClasses.ChallengeTypes.Preview)
        {
            lookupVar = IconLookup.Preview;
        }

        SetIcon(lookupVar);
    }

    /// <summary>
    /// Any value not listed below keeps the Base sprite.
    /// </summary>
    public void SetIcon(UIChallengeIconWIdget.IconLookup lookupVar)
    {
        Sprite spriteToUse = ChallengeIcon_Base;

        if (lookupVar == IconLookup.Base)
        {
            spriteToUse = ChallengeIcon_Base;
        }
        else if (lookupVar == IconLookup.TryAgain)
        {
            spriteToUse = ChallengeIcon_TryAgain;
        }
        else if (lookupVar == IconLookup.Preview)
        {
            spriteToUse = ChallengeIcon_Preview;
        }
        else if (lookupVar == IconLookup.MedalBlank)
        {
            spriteToUse = ChallengeIcon_MedalBlank;
        }
        else if (lookupVar == IconLookup.Bronze)
        {
            spriteToUse = ChallengeIcon_Bronze;
        }
        else if (lookupVar == IconLookup.Silver)
        {
            spriteToUse = ChallengeIcon_Silver;
        }
        else if (lookupVar == IconLookup.Gold)
        {
            spriteToUse = ChallengeIcon_Gold;
        }
        else if (lookupVar == IconLookup.Platinum)
        {
            spriteToUse = ChallengeIcon_Platinum;
        }
        else if (lookupVar == IconLookup.Reverse)
        {
            spriteToUse = ChallengeIcon_Reverse;
        }
        else if (lookupVar == IconLookup.Trick)
        {
            spriteToUse = ChallengeIcon_Trick;
        }
        else if (lookupVar == IconLookup.Xtreme)
        {
            spriteToUse = ChallengeIcon_Xtreme;
        }


        // Needs an Image component on the same GameObject as this widget.
        GetComponent<Image>().sprite = spriteToUse;
    }

}
}
