/*
 * One row of the purchase list, showing a product's title, formatted price, deuterium amount from
 * ConfigMobileInApp and an icon picked by the row index. Clicking the row starts a purchase of
 * that product.
 */
using System;
using UnityEngine;
using Assets.Scripts.Base.Logic;
using AstroLords.Configs;

public class IAPItemView : MonoBehaviour
{
	[SerializeField]
	private UILabel _description;
	[SerializeField]
	private UILabel _price;
	[SerializeField]
	private UILabel _deuterium;
	[SerializeField]
	private UISprite _icon;

	private IAPProduct _product;

	private int _index = -1;
	public IAPProduct Product
	{
		get
		{
			return _product;
		}
		set
		{
			// Compares references, so reassigning the same product does not redraw the row.
			if (_product != value)
			{
				_product = value;
				UpdateView();
			}
		}
	}
	public void UpdateView()
	{
		_description.text = _product.title;
		_price.text = _product.formattedPrice;
		_deuterium.text = ConfigMobileInApp.Instance.GetDeuteriumAmount(_product.productId).ToString();
		SetImage();
	}

	public int Index
	{
		get
		{
			return _index;
		}
		set
		{
			if (_index != value)
			{
				_index = value;
				SetImage();
			}
		}
	}

	private void SetImage()
	{
		// Index 0 gives "DeuteriumIco1"; the default index -1 gives "DeuteriumIco0".
		_icon.spriteName = "DeuteriumIco" + (_index + 1);
		_icon.MakePixelPerfect();
	}

	public virtual void OnManageClicked()
	{
		Debug.Log("OnManageClicked");
		IAPController.MakePurchase(_product.productId);
	}
}
