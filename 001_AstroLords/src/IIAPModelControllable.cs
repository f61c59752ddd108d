/*
 * Takes a List of IAPProduct through UpdateProducts, its single method.
 */
using System.Collections.Generic;

public interface IIAPModelControllable
{
	void UpdateProducts(List<IAPProduct> products);
}
