/*
 * Saves and restores per-captain loadouts, made of weapon slots plus non-improve cards, as base64
 * binary blobs in PlayerPrefs. Each blob is keyed by player name, preset index and captain id, and
 * the preset name sits under a separate key. Applying a preset is a coroutine that compares the
 * stored loadout with the captain's ship and cards, then issues up to four server commands in a
 * fixed order: unload surplus shells, remove unlisted cards, apply missing cards, load shells.
 * Each command raises _commandInProcess, and the coroutine polls every frame until
 * OnCommandCompleted clears it; failures and shortfalls lower _commandSuccess for the final
 * callback. OnLogin must run before SavePreset, which notifies the Observable it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Generals;
using AstroLords.Observers;
using AstroLords.Player;
using UnityEngine;

public static class PresetsManager
{
    /// <summary>
    /// Presets are applied over slot indices 0 to 12; stored slots outside that range are ignored
    /// when padding.
    /// </summary>
    private const int NumberOfWeaponSlots = 13;

    /// <summary>
    /// Static state for the running apply sequence. _commandInProcess is raised before each server
    /// call and dropped by OnCommandCompleted. _commandSuccess is reset to true at the start and is
    /// only ever lowered afterwards.
    /// </summary>
    private static bool _commandInProcess;
    private static bool _commandSuccess;

    /// <summary>
    /// Null until OnLogin creates it; SavePreset notifies it after writing.
    /// </summary>
    public static Observable Observable { get; private set; }

    public static void OnLogin()
    {
        Observable = new Observable();
    }

    /// <summary>
    /// Snapshots the current player's captain: the ship's current weapons and the captain's cards.
    /// </summary>
    public static void SavePreset(long captainId, int presetInd, string presetName)
    {
        var captain = PlayerModel.CurrPlayer.GetGeneralById(captainId, false);
        SavePreset(PlayerModel.CurrPlayerName, captainId, presetInd, presetName, captain.ship.weapons, captain.CardsHolder);
    }

    /// <summary>
    /// Writes, in order: an int32 count of non-empty slots, then type, slot index and quantity as
    /// int32 for each slot; then an int32 count of non-improve cards, with card type as int32 and a
    /// length-prefixed name for each card. Two loaded slots and one card with a 5-character ASCII
    /// name give 4 + 24 + 4 + 10 = 42 bytes. The preset name is stored first, under its own key.
    /// </summary>
    private static void SavePreset(string playerName, long captainId, int presetInd, string presetName, IEnumerable<ShipWeaponInfo> weapons, IReadonlyCardsHolder cards)
    {
        SetPresetName(captainId, presetInd, presetName);
        // This is only an initial capacity; the MemoryStream grows past it.
        int resultBufferSize = 1000;
        var resultStream = new MemoryStream(resultBufferSize);
        var resultWriter = new BinaryWriter(resultStream);

        //слоты с оружием плюс применение карт
        int slotsWithSmth = 0;
        // Counted in a first pass because the count must precede the entries.
        foreach (ShipWeaponInfo weapon in weapons)
        {
            if (weapon.type != EntityType.None)
            {
                slotsWithSmth += 1;
            }
        }

        resultWriter.Write(slotsWithSmth);
        foreach (ShipWeaponInfo weapon in weapons)
        {
            if (weapon.type == EntityType.None)
            {
                continue;
            }

            resultWriter.Write((int) weapon.type);
            resultWriter.Write(weapon.slotIndex);
            resultWriter.Write(weapon.quantity);
        }

        // This count subtracts ImprovesCount while the loop below skips ImproveModel instances.
        // The two must agree, or LoadPreset reads the card entries out of step.
        resultWriter.Write(cards.Count - cards.ImprovesCount);
        foreach (CardModel card in cards)
        {
            if (card is ImproveModel)
            {
                continue;
            }
            resultWriter.Write((int) card.EnhancementCardType);
            resultWriter.Write(card.name);
        }

        // Closing flushes the writer, and MemoryStream.ToArray still works on the closed stream.
        resultWriter.Close();

        byte[] value = resultStream.ToArray();
        string valueTxt = Convert.ToBase64String(value);
        PlayerPrefs.SetString(GetPresetValueKey(playerName, captainId, presetInd), valueTxt);

        Observable.NotifyObservers();
    }

    /// <summary>
    /// Returns false, with null lists, when nothing is stored for the key. Only non-empty slots
    /// come back, and cards for which CreateCard returns null are dropped, so cards may hold fewer
    /// entries than were saved. presetName always comes back empty; names are read through
    /// GetPresetName.
    /// </summary>
    private static bool LoadPreset(string playerName, long captainId, int presetInd, out string presetName, out List<ShipWeaponInfo> weapons, out CardsHolder cards)
    {
        weapons = null;
        cards = null;
        presetName = string.Empty;

        string valueTxt = PlayerPrefs.GetString(GetPresetValueKey(playerName, captainId, presetInd), string.Empty);

        if (string.IsNullOrEmpty(valueTxt))
        {
            return false;
        }

        // Convert.FromBase64String throws FormatException on text that is not valid base64.
        byte[] bytes = Convert.FromBase64String(valueTxt);

        if (bytes == null || bytes.Length == 0)
        {
            return false;
        }

        weapons = new List<ShipWeaponInfo>();
        cards = new CardsHolder();

        var valueStream = new MemoryStream(bytes);
        var valueReader = new BinaryReader(valueStream);
        // Fields are read in exactly the order SavePreset wrote them.
        int weaponsCount = valueReader.ReadInt32();
        for (int i = 0; i < weaponsCount; ++i)
        {
            EntityType type = (EntityType) valueReader.ReadInt32();
            int slotInd = valueReader.ReadInt32();
            int quantity = valueReader.ReadInt32();
            weapons.Add(new ShipWeaponInfo(type, slotInd, quantity));
        }

        int cardCount = valueReader.ReadInt32();
        for (int i = 0; i < cardCount; ++i)
        {
            EntityType type = (EntityType) valueReader.ReadInt32();
            string name = valueReader.ReadString();
            CardModel card = CardModel.CreateCard(type, name);
            if (card != null) cards.Add(card);
        }

        valueReader.Close();
        return true;
    }

    /// <summary>
    /// Runs the apply coroutine on a shared MonoBehaviour host; the result arrives only through
    /// onComplete.
    /// </summary>
    public static void ApplyPreset(long captainId, int presetInd, Action<bool> onComplete)
    {
        MonoBehaviourInstance.Instance.StartCoroutine(ApplyingPreset(captainId, presetInd, onComplete));
    }

    /// <summary>
    /// Always releases the wait loop. Only a failure touches _commandSuccess, so one failed step
    /// keeps the final result false.
    /// </summary>
    private static void OnCommandCompleted(bool success)
    {
        _commandInProcess = false;
        if (!success)
            _commandSuccess = false;
    }

    public static float Progress { get; private set; }

    /// <summary>
    /// Reports false at once when no preset is stored. Card removal is skipped after a failed
    /// unload, but card and shell loading still run after earlier failures, and onComplete receives
    /// the accumulated _commandSuccess.
    /// </summary>
    public static IEnumerator ApplyingPreset(long captainId, int presetInd, Action<bool> onComplete)
    {
        string presetName;
        List<ShipWeaponInfo> weapons;
        CardsHolder cardsInPreset;
        bool presetExists = LoadPreset(PlayerModel.CurrPlayerName, captainId, presetInd, out presetName, out weapons, out cardsInPreset);
        if (!presetExists)
        {
            if (onComplete != null)
            {
                onComplete(false);
            }
            yield break;
        }

        // Progress moves through 0, 0.25, 0.5, 0.75 and 1 as each of the four steps finishes,
        // whether or not that step issued a command.
        Progress = 0.0f;
        LordInfo cap = PlayerModel.CurrPlayer.GetGeneralById(captainId, false);

        _commandInProcess = false;
        _commandSuccess = true;
        //добиваем до 13 слотов оружия
        var weaponsHlp = new List<ShipWeaponInfo>();
        // Rebuilds the list so that weapons[i] is slot i. A preset with slots 2 and 7 becomes
        // thirteen entries, with None placeholders of quantity 0 in the other eleven.
        for (int i = 0; i < NumberOfWeaponSlots; ++i)
        {
            ShipWeaponInfo weapon = null;
            foreach (ShipWeaponInfo currWeapon in weapons)
            {
                if (currWeapon.slotIndex == i)
                {
                    weapon = currWeapon;
                    break;
                }
            }
            if (weapon == null)
            {
                weapon = new ShipWeaponInfo(EntityType.None, i, 0);
            }
            weaponsHlp.Add(weapon);
        }
        weapons = weaponsHlp;

        //разгружаем корабль
        List<Pair<int, int>> shellsToUnload = new List<Pair<int, int>>();
        // For each slot, a different type unloads everything aboard, while the same type unloads
        // only the surplus. Slot 3 holding 40 of A against a preset of 25 A unloads 15; against a
        // preset of B it unloads all 40.
        for (int i = 0; i < NumberOfWeaponSlots; ++i)
        {
            int quantityToUnload = 0;
            if (cap.ship.GetWeapon(i).type != weapons[i].type)
            {
                quantityToUnload = cap.ship.GetWeaponQuantity(i);
            }
            else if (cap.ship.GetWeaponQuantity(i) > weapons[i].quantity)
            {
                quantityToUnload = cap.ship.GetWeaponQuantity(i) - weapons[i].quantity;
            }

            if (quantityToUnload > 0)
            {
                shellsToUnload.Add(new Pair<int, int>(i, quantityToUnload));
            }
        }

        if (_commandSuccess && shellsToUnload.Count > 0)
        {
            _commandInProcess = true;
            ShipController.RemoveShellsFromShip(captainId, shellsToUnload, OnCommandCompleted);
            // Polls once per frame until OnCommandCompleted clears the flag.
            while (_commandInProcess)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        Progress = 0.25f;

        //удаляем ненужные карты
        List<CardModel> cardsToUnload = new List<CardModel>();
        // Removes the captain's non-improve cards whose name is absent from the preset; matching
        // is by name only.
        foreach (CardModel card in cap.CardsHolder)
        {
            if (card.EnhancementCardType == EntityType.Improve)
            {
                continue;
            }

            bool cardExistsInPreset = false;
            foreach (CardModel currCard in cardsInPreset)
            {
                if (currCard.name == card.name)
                {
                    cardExistsInPreset = true;
                    break;
                }
            }

            if (!cardExistsInPreset)
            {
                cardsToUnload.Add(card);
            }
        }

        if (cardsToUnload.Count > 0 && _commandSuccess)
        {
            _commandInProcess = true;
            // The removal list is sent with false; the load step below sends true.
            GeneralController.ApplyCardsOnCaptain(cap, cardsToUnload, false, OnCommandCompleted);
            while (_commandInProcess)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        Progress = 0.5f;

        //добавляем карты
        List<CardModel> cardsToLoad = new List<CardModel>();
        // For each preset card the captain lacks by name, picks the copy in the player's inventory
        // with the longest non-zero Duration: copies lasting 0, 3 and 5 yield the 5. If no usable
        // copy exists, the run is marked failed, but the other cards still load.
        foreach (CardModel card in cardsInPreset)
        {
            bool cardExistsInCap = false;
            foreach (CardModel currCard in cap.CardsHolder)
            {
                if (currCard.name == card.name)
                {
                    cardExistsInCap = true;
                    break;
                }
            }

            if (cardExistsInCap)
            {
                continue;
            }

            List<CardModel> cardsToAdd = PlayerModel.CurrPlayer.Cards.GetCardsByName(card.name);
            CardModel cardToAdd = null;
            foreach (CardModel currCard in cardsToAdd)
            {
                if (currCard.Duration == 0)
                {
                    continue;
                }
                if (cardToAdd == null || cardToAdd.Duration < currCard.Duration)
                {
                    cardToAdd = currCard;
                }
            }
            if (cardToAdd == null)
            {
                _commandSuccess = false;
                continue;
            }

            cardsToLoad.Add(cardToAdd);
        }

        if (cardsToLoad.Count > 0)
        {
            _commandInProcess = true;
            GeneralController.ApplyCardsOnCaptain(cap, cardsToLoad, true, OnCommandCompleted);
            while (_commandInProcess)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        Progress = 0.75f;

        //догружаем корабль
        List<Trio<int, EntityType, int>> shellsToLoad = new List<Trio<int, EntityType, int>>();
        // cap.ship is read after the unload step. A different type loads the preset's full
        // quantity and the same type only the shortfall; a padded None slot has quantity 0 and
        // loads nothing. The amount is capped by stock at the captain's base: 30 wanted with 20
        // available loads 20 and marks failure.
        for (int i = 0; i < NumberOfWeaponSlots; ++i)
        {
            int quantityLoad = 0;
            if (cap.ship.GetWeapon(i).type != weapons[i].type)
            {
                quantityLoad = weapons[i].quantity;
            }
            else if (cap.ship.GetWeaponQuantity(i) < weapons[i].quantity)
            {
                quantityLoad = weapons[i].quantity - cap.ship.GetWeaponQuantity(i);
            }

            if (quantityLoad > 0)
            {
                long baseId = cap.position.BaseId;
                var availableQuantity = PlayerModel.CurrPlayer.GetBaseModel(baseId).EntitiesCountOnBase(weapons[i].type);
                if (availableQuantity < quantityLoad)
                    _commandSuccess = false;
                quantityLoad = Mathf.Min(quantityLoad, availableQuantity);
            }

            if (quantityLoad > 0)
            {
                shellsToLoad.Add(new Trio<int, EntityType, int>(i, weapons[i].type, quantityLoad));
            }
        }
        if (shellsToLoad.Count > 0) 
        {
            _commandInProcess = true;
            ShipController.AddShellsToShip(captainId, shellsToLoad, OnCommandCompleted);
            while (_commandInProcess)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        // onComplete reports false if any command failed or any cards or shells were short.
        Progress = 1.0f;
        if (onComplete != null)
        {
            onComplete(_commandSuccess);
        }
    }



    /// <summary>
    /// Keyed by player name, preset index and captain id, so each account and captain has its own
    /// slots; the name key differs only by its prefix.
    /// </summary>
    private static string GetPresetValueKey(string playerName, long captainId, int presetInd)
    {
        return "PresetValue_" + playerName + "_" + presetInd + "_" + captainId;
    }

    private static string GetPresetNameKey(string playerName, long captainId, int presetInd)
    {
        return "PresetName_" + playerName + "_" + presetInd + "_" + captainId;
    }

    /// <summary>
    /// Overwrites preset 0 of the current player's first general with its current loadout under the
    /// name TestPreset, then reads it back and discards the result.
    /// </summary>
    public static void Test()
    {
        LordInfo lord = PlayerModel.CurrPlayer.GetGeneralByInd(0);
        SavePreset(PlayerModel.CurrPlayerName, lord.Id, 0, "TestPreset", lord.ship.weapons, lord.CardsHolder);

        List<ShipWeaponInfo> res;
        CardsHolder cards;
        string presetName;
        LoadPreset(PlayerModel.CurrPlayerName, lord.Id, 0, out presetName, out res, out cards);
    }

    /// <summary>
    /// Empty string when no name has been saved.
    /// </summary>
    public static string GetPresetName(long capId, int presetInd)
    {
        return PlayerPrefs.GetString(GetPresetNameKey(PlayerModel.CurrPlayerName, capId, presetInd), string.Empty);
    }

    /// <summary>
    /// Written by SavePreset before the loadout data, always under the current player name.
    /// </summary>
    private static void SetPresetName(long capId, int presetInd, string name)
    {
        PlayerPrefs.SetString(GetPresetNameKey(PlayerModel.CurrPlayerName, capId, presetInd), name);
    }
}
