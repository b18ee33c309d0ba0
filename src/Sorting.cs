/*
 * Sorts a list with a recursive quicksort that picks a random pivot through UnityEngine.Random.
 * Each call splits the other elements into those smaller than the pivot and those not smaller,
 * sorts both groups the same way, and joins them around the pivot into a new list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Sorting
{
    /// <summary>
    /// A Quicksort for a List.
    /// </summary>
    /// <typeparam name="T">The type "T" must extend "IComparable", since it must be able to be compared numerically</typeparam>
    /// <param name="elements">List of any element that implements "IComparable"</param>
    public static List<T> Quicksort<T>(List<T> elements) where T : System.IComparable
    {
        // A list of zero or one element is returned as it is, not copied.
        if (elements.Count() < 2)
        {
            return elements;
        }
        // Select the lement. Removing the element is not needed.
        var selectedElementIndex = UnityEngine.Random.Range(0, elements.Count());
        var selectedElement = elements[selectedElementIndex];


        List<T> elementsL = new List<T>();
        List<T> elementsR = new List<T>();

        for (int i = 0; i < elements.Count(); i++)
        {
            if (i != selectedElementIndex)
            {
                // Elements equal to the pivot go right, so they end up after it; for example, [3,
                // 1, 3] with the first 3 as pivot gives [1] + 3 + sorted [3].
                if (elements[i].CompareTo(selectedElement) < 0)
                {
                    elementsL.Add(elements[i]);
                }
                else
                {
                    elementsR.Add(elements[i]);
                }
            }
        }

        List<T> result = Quicksort(elementsL);
        result.Add(selectedElement);
        result.AddRange(Quicksort(elementsR));

        return result;
    }
}
