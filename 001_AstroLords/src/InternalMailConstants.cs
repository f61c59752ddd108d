/*
 * Holds string constants for internal mail: localization keys used in alerts and labels, a hex
 * color value, and two slash-separated paths for the size limits of the common and ignore contact
 * lists.
 */
using System;
using Diamond = System.Int32;
using AstroLords.Observers;


using UnityEngine;


public class InternalMailConstants
{
    public const string CONTACT_ALREADY_ADDED = "CONTACT_ALREADY_ADDED";
    public const string GAME_FIND_NOT_FOUND_LBL = "GAME_FIND_NOT_FOUND_LBL";
    public const string SEARCH_CONTACT_MIN_LENGTH = "SEARCH_CONTACT_MIN_LENGTH";
    public const string IMAIL_ALL_LABEL = "IMAIL_ALL_LABEL";
	public const string IMAIL_NO_SELECTED_LETTER_REMOVE = "IMAIL_NO_SELECTED_LETTER_REMOVE";
	public const string IMAIL_NO_SELECTED_LETTER_ARCHIVE = "IMAIL_NO_SELECTED_LETTER_ARCHIVE";
    public const string LINK_COLOR = "0645AD";

    public  const string kCommonMaxSizePredicate = "USER/INTERNAL_MAIL/CONTACT_LIST/COMMON/MAX_SIZE";
    public const string kIgnoreMaxSizePredicate = "USER/INTERNAL_MAIL/CONTACT_LIST/IGNORE/MAX_SIZE";
}
