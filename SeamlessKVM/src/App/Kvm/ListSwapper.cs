/*
 * Swaps two list elements in place; the private constructor leaves only the static method usable.
 */
using System.Collections.Generic;
using System.Windows.Markup;

namespace App.Kvm;

internal class ListSwapper
{
    private ListSwapper()
    {
    }

    public static void Swap<T>(IList<T> list, int first, int second)
    {
        T temp = list[first];
        list[first] = list[second];
        list[second] = temp;
    }
}
