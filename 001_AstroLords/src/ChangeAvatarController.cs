/*
 * Handles avatar actions for the current player: selecting an avatar on the server and uploading a
 * custom image. Login and logout create and drop ChangeAvatarModel, and InitModel answers at once
 * when the model's custom list is set, else requests profile data. An upload runs as a coroutine
 * whose post request sits in a static field, so views can poll its progress. A successful upload
 * charges the price, adds the id to the model, which notifies observers, and makes it the player's
 * avatar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using Assets.Scripts.AstroLords.Net;
using Assets.Scripts.Base.Logic;
using Assets.Scripts.Utilities;
using AstroLords;
using AstroLords.Configs;
using AstroLords.Domain;
using AstroLords.Net;
using AstroLords.Player;
using AstroLords.Premium;

using UnityEngine;

public class ChangeAvatarController
{
    /// <summary>
    /// null when nothing is uploading now
    /// </summary>
    static WWW _uploadingAvatar;

    public ChangeAvatarController()
    {
    }

    public static void OnLogin()
    {
        ChangeAvatarModel.Init();
    }

    public static void OnLogout()
    {
        ChangeAvatarModel.Clear();
    }
    
    public static void InitModel(Action<bool> onResponse)
    {
        if (ChangeAvatarModel.CustomAvatarsInited)
        {
            onResponse?.Invoke(true);
            return;
        }

        // Success means only that personal data came back; the error argument is ignored.
        ProfileController2.SendGetProfileData(PlayerModel.CurrPlayerName, (personalData, error) => onResponse(personalData != null));
    }

    public static void AddCustomAvatar()
    {
    }
    public static void SelectAvatar(string avatarId, Action<bool> onResponse)
    {
        bool isPremiumAvatar = ChangeAvatarModel.PremiumAvatars.Contains(avatarId);
        // A premium avatar needs a premium account or subscription; without one the player is
        // offered to buy it, and declining ends the flow without calling onResponse.
        if (isPremiumAvatar && BaseModel.PremiumServices.GetPremiumAccountOrSubscriptionService() == null)
        {
            //Confirm premium version buying popup
            PremiumServicesView.ShowBuyPremiumAccountProposition(AstroLordsLocalization.getValue("PREMIUM_BUY_ACCOUNT_FOR_AVATARS"),
            (success) => OnChangeAvatarConfirmed(avatarId, success, onResponse));
        }
        else
        {
            OnChangeAvatarConfirmed(avatarId, true, onResponse); // no need for confirming
        }
    }

    static void OnChangeAvatarConfirmed(string avatarId, bool confirmed, Action<bool> onResponse)
    {
        if (!confirmed)
            return;

        CommandData data = new CommandData(ServerCommand.ProfileChangeUserAvatar);
        data.SetString("avatar", avatarId);

        NetworkCommandsProcessor.SendToServer(data, (success) =>
        {
            // The cached own avatar changes only after the server accepts; onResponse gets the
            // result either way.
            if (success)
                PlayerShortInfoManager.UpdateOwnAvatar(avatarId);
            onResponse?.Invoke(success);
        });
    }

    /// <summary>
    /// Both are 0 and false while the local file is still being read, since the field is set only
    /// when the post starts.
    /// </summary>
    public static float UploadingAvatarProgress => _uploadingAvatar != null ? _uploadingAvatar.progress : 0;
    public static bool IsUploadingAvatar => _uploadingAvatar != null;

    public static void UploadAvatar(string filePath, Action<bool> onComplete)
    {
        MonoBehaviourInstance.Instance.StartCoroutine(UploadingAvatar(filePath, onComplete));
    }

    static IEnumerator UploadingAvatar(string path, Action<bool> onComplete)
    {
        var file = new WWW(path);
        yield return file;

        var postForm = new WWWForm();
        postForm.AddBinaryData("avatar_file", file.bytes, PathUtils.getNameByPath(path), "image/" + PathUtils.getExtensionByPath(path));
        postForm.AddField("name", PlayerModel.CurrPlayerName);

        _uploadingAvatar = new WWW(ConfigController.Instance.getConfig<ProfileConfig>().uploadurl, postForm);

        yield return _uploadingAvatar;

        string avatarId = string.Empty;
        if (_uploadingAvatar.error == null)
        {
            UnityEngine.Debug.Log(_uploadingAvatar.text);

            // No result key, or result true without guid, leaves the id empty; result false shows
            // the server's error key as an alert.
            CommandData data = CommandDataConverter.FromJsonStringToCommandData(_uploadingAvatar.text, "UploadAvatar");

            if (!data.ContainsKey("result"))
            {
                _uploadingAvatar = null;
            }
            else
            {
                if (data.GetBool("result"))
                {
                    if (data.ContainsKey("guid"))
                    {
                        avatarId = data.GetString("guid");
                    }
                }
                else
                { 
                    string errorString = data.GetString("error");
                    PopUpController.Instance.showAlertWithMessageKey(errorString);
                }
            }
        }
        else
        {
            Debug.Log("Error during upload: " + _uploadingAvatar.error);
            // An oversized file gets its own alert, then the generic failure alert below, since no
            // id was set.
            if (_uploadingAvatar.error.Contains("BAD_FILE_LENGTH"))
            {
                PopUpController.Instance.showAlertWithMessageKey("AVATAR_TO_LARGE");
            }
        }

        _uploadingAvatar = null;

        // Any empty id counts as failure, so every failing path ends in the same alert and
        // onComplete(false).
        bool success = !string.IsNullOrEmpty(avatarId);
        if (!success)
        {
            PopUpController.Instance.showAlertWithMessageKey("AVATAR_UPLOAD_FAILED");
            onComplete?.Invoke(false);
        }
        else
        {
            // The Deuterium price from ProfileConfig is subtracted locally rather than read from
            // the server reply.
            PlayerModel.CurrPlayer.SubtractFromEntitiesCount(EntityType.Deuterium, ConfigController.Instance.getConfig<ProfileConfig>().customAvatarPrice);
            PopUpController.Instance.showAlertWithMessageKey("AVATAR_UPLOAD_SUCCESS");
            ChangeAvatarModel.AddCustomAvatar(avatarId);
            PlayerShortInfoManager.UpdateOwnAvatar(avatarId);
            
            onComplete?.Invoke(true);
            
        }
    }
}
