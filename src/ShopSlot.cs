using UnityEngine;
using System;

/// <summary>
/// An item for sale in the shop, at its price.
/// </summary>
public class ShopSlot : ItemSlot
{
	public int price;

	public static new ShopSlot Make() { throw new NotImplementedException("issue 7"); }
}

/// <summary>
/// An item kept in the stock box.
/// </summary>
public class StockSlot : ItemSlot
{
	public static new StockSlot Make() { throw new NotImplementedException("issue 7"); }
}
