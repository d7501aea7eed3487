/*
 * Keeps two parallel lists, products and store ids, and converts between them by shared index.
 * IOSAdjust rewrites ids in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class MoneyManagerProductList
{
	public List<MoneyManager.Product> products;
	public List<string> values;

	public MoneyManagerProductList(MoneyManager.Product[] pProducts, string[] pValues)
	{
		this.products = new List<MoneyManager.Product>(pProducts);
		this.values = new List<string>(pValues);
	}

	public string ValueFromProduct(MoneyManager.Product pProduct)
	{
		// IndexOf finds the first match; an unknown product gives null, which callers treat as a
		// failed purchase.
		int index = this.products.IndexOf(pProduct);
		return index >= 0 ? this.values[index] : null;
	}

	public MoneyManager.Product? ProductFromValue(string pValue)
	{
		int index = this.values.IndexOf(pValue);
		return index >= 0 ? (MoneyManager.Product?)this.products[index] : null;
	}

    public void IOSAdjust()
    {
        for (int i = 0; i < this.values.Count; i++)
        {
            // Only ids that start with a dot get the bundle-id prefix.
            if (this.values[i].Substring(0, 1) == ".")
            {
                this.values[i] = Settings.Debug.bundleID + this.values[i];
            }
        }
    }
}
