/*
 * Declares two callback delegate types and an enum of seven languages.
 */
using UnityEngine;



public delegate void fbookListenerDelegate(string message);


public delegate void nextDelegate(object mode);

public enum LanguageCode
{
	ENGLISH,
    HANGUL,
    FRENCH,
    GERMAN,
    ITALIAN,
    SPANISH,
    THAI
    
}
