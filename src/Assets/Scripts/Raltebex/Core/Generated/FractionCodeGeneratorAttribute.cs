/*
 * Empty attribute with no data and no AttributeUsage, so any target accepts it.
 */
using System;

namespace Raltebex
{
	public class FractionCodeGeneratorAttribute : Attribute
	{
	}
}
