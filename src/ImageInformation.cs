/*
 * Holds a level's sprites, download handles and result data, and turns the result's word fields
 * into lowercase arrays for the puzzle. Both array methods read through clr. When no result is
 * stored, clr falls back to a default with clue price 120, the attic room and painting index 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[Serializable]
public class ImageInformation
{
    public bool NoLevel;

    public Sprite sprite;
    public Sprite blurredSprite;
    public CurrentLevelResults Clr;
    /// <summary>
    /// While Clr is null, each read builds a fresh default, so changes made to that default are not
    /// kept; assigning clr stores the value into Clr.
    /// </summary>
    public CurrentLevelResults clr
            {
                get
                {
                    if (Clr != null)
                        return Clr;
                    else
                        return new CurrentLevelResults() { CluePrice = 120, Room = RoomList.Attic, RoomPaintingTotalIndex = 10 };
                }
                set
                {
                    Clr = value;
                }
            }
    public WWW www;
    public UnityWebRequest uwr;

#region Level info coming from level resolve

    public string[] GetWordsArray(){
        // Null or empty slots among the ten are dropped, so Word1 "Cat", Word2 null and Word3
        // "dog" yields {"cat", "dog"}.
        string[] letters = { clr.Word1, clr.Word2, clr.Word3, clr.Word4, clr.Word5, clr.Word6, clr.Word7, clr.Word8, clr.Word9, clr.Word10 };
        List<string> notemptyletters = new List<string>();
        foreach (string letter in letters){
            if (!string.IsNullOrEmpty(letter)){

                string lowerCaseW = letter.ToLower();

                notemptyletters.Add(lowerCaseW);
            }
        }

        return notemptyletters.ToArray();
    }

    public string[] GetPossibleWordsArray(){
        List<string> notemptyletters = new List<string>();
        foreach (string letter in clr.PossibleWords){

            if (!string.IsNullOrEmpty(letter)){
                string lowerCaseW = letter.ToLower();

                notemptyletters.Add(lowerCaseW);
            }
        }

        return notemptyletters.ToArray();

    }
#endregion
}
