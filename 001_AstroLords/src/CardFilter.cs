/*
 * Holds optional card criteria (types, buff types, contract name and owner id), which Contains
 * applies in that order, failing on the first mismatch. A null or empty criterion matches every
 * card. A non-empty contract duration narrows the card types to Contract alone. Clone rebuilds the
 * filter through the constructor with a new type list and a cloned buff config.
 */
using System;
using System.Collections.Generic;
using AstroLords.Cards;
using AstroLords.Domain;
using AstroLords.Player;

public class CardFilter
{
	public ReadonlyList<EntityType> CardTypes { get; private set; }
	public StatisticsConfigInfo BuffTypes { get; private set; }
	public string ContractDuration { get; private set; }
	public long OwnerId { get; private set; }

	/// <summary>
	/// An owner id of 0 means no owner restriction, and a null duration means no contract
	/// restriction.
	/// </summary>
	public CardFilter(List<EntityType> cardTypes, StatisticsConfigInfo buffTypes) : this (cardTypes, buffTypes, 0, null)
	{
	}

	/// <summary>
	/// The duration is set last so that a non-empty one can overwrite the card-type list set just
	/// before.
	/// </summary>
	public CardFilter(List<EntityType> cardTypes, StatisticsConfigInfo buffTypes, long ownerId, string contractDuration)
	{
		SetCardTypeFilter(cardTypes);
		SetBuffTypeFilter(buffTypes);
		SetOwnerIdFilter(ownerId);
		SetContractsDurationFilter(contractDuration);
	}

	public CardFilter Clone()
	{
		List<EntityType> cardTypes;
		if (CardTypes != null)
		{
			cardTypes = new List<EntityType>();
			foreach (var item in CardTypes)
			{
				cardTypes.Add(item);
			}
		}
		else
		{
			cardTypes = null;
		}

		StatisticsConfigInfo buffTypes;
		if (BuffTypes != null)
		{
			buffTypes = BuffTypes.Clone();
		}
		else
		{
			buffTypes = null;
		}

		CardFilter res = new CardFilter(cardTypes, buffTypes, OwnerId, ContractDuration);
		return res;
	}

	public void SetBuffTypeFilter(StatisticsConfigInfo buffType)
	{
		BuffTypes = buffType;
	}

	public void SetCardTypeFilter(List<EntityType> cardTypes)
	{
		if (cardTypes != null)
		{
			CardTypes = new ReadonlyList<EntityType>(cardTypes);
		}
		else
		{
			CardTypes = null;
		}
	}

	public void SetOwnerIdFilter(long ownerId)
	{
		OwnerId = ownerId;
	}

	/// <summary>
	/// For example, passing "X" sets CardTypes to [Contract]. Passing null afterwards clears the
	/// duration but leaves the type list as it is.
	/// </summary>
	public void SetContractsDurationFilter(string contractDuration)
	{
		if (!string.IsNullOrEmpty(contractDuration))
		{
			SetCardTypeFilter(new List<EntityType>() { EntityType.Contract });
		}
		ContractDuration = contractDuration;
	}

	public bool Contains(CardModel card)
	{
		return Contains(card, null);
	}

	/// <summary>
	/// The owner check runs only when an owner is given, so Contains(card) skips it.
	/// </summary>
	public bool Contains(CardModel card, PlayerModel owner)
	{
		if (!ContainsByCardType(card.EnhancementCardType))
		{
			return false;
		}

		if (!ContainsByBuffTypes(card))
		{
			return false;
		}

		// A non-contract card yields null here, which passes the duration check.
		ContractModel contractModel = card as ContractModel;

		if (!ContainsByContractDuration(contractModel))
		{
			return false;
		}

		if (owner != null && !ContainsByOwner(card, owner))
		{
			return false;
		}

		return true;
	}

	public bool ContainsByCardType(EntityType cardType)
	{
		return CardTypes == null || CardTypes.Contains(cardType);
	}

	private bool ContainsByBuffTypes(CardModel card)
	{
		return BuffTypes == null || card.HasBuffsOfType(BuffTypes);
	}

	private bool ContainsByContractDuration(ContractModel contractModel)
	{
		return contractModel == null || string.IsNullOrEmpty(ContractDuration) || contractModel.name == ContractDuration;
	}

	/// <summary>
	/// Unlike ContainsByCardType, a null list matches nothing here.
	/// </summary>
	public bool ContainsFilterWithCardType(EntityType cardType)
	{
		return CardTypes != null && CardTypes.Contains(cardType);
	}

	/// <summary>
	/// OwnerId 0 and -2 accept any card. The value -1 accepts only cards held by none of the
	/// owner's lords or bases. Any other value accepts a card held by the lord or base with that
	/// id; for example, with OwnerId 5 a card held only by lord 3 falls through to false.
	/// </summary>
	private bool ContainsByOwner(CardModel card, PlayerModel owner)
	{
		// all filter
		if (OwnerId == 0)
		{
			return true;
		}

		// storage filter
		if (OwnerId == -2)
		{
			return true;
		}

		foreach (LordInfo lord in owner.OwnLords)
		{
			bool contains = lord.GetCard(card.id) != null;
			if (OwnerId == -1 && contains)
			{
				return false;
			}

			if (contains && lord.Id == OwnerId)
			{
				return true;
			}
		}

		foreach (var baseModel in owner.Bases)
		{
			bool contains = baseModel.Starbase.CardsHolder.GetCard(card.id) != null;
			if (OwnerId == -1 && contains)
			{
				return false;
			}

			if (contains && baseModel.Id == OwnerId)
			{
				return true;
			}
		}

		// Reached when no matching holder was found, which suits only the -1 filter.
		return OwnerId == -1;
	}
}
