/*
 * Extension methods that reorder lists and arrays in place with Fisher–Yates swaps, all drawing
 * from one shared Random; full shuffles walk from the end, while partial shuffles walk from the
 * front and stop after count swaps.
 */
using System;

// Provides extension methods for shuffling operations

public static class Shuffle
{
    static System.Random rand = new System.Random();

    public static void InPlaceShuffle<T>( this System.Collections.Generic.List<T> list )
    {
        for( int i = list.Count - 1; i >= 1; i-- )
        {
            // Position i swaps with a random index from 0 to i inclusive, so every ordering is
            // equally likely; lengths 0 and 1 skip the loop.
            int j = rand.Next( i + 1 );
            T tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
    }

    public static void InPlaceShuffle<T>( this T[] array )
    {
        for( int i = array.Length - 1; i >= 1; i-- )
        {
            int j = rand.Next( i + 1 );
            T tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }

    public static void InPlaceShufflePartial<T>( this System.Collections.Generic.List<T> list, int count )
    {
        for( int i = list.Count, x = 0; x < i - 1; x++ )
        {
            // Draws from the unsettled tail [x, Count), so the first count slots end up holding a
            // random selection; e.g. with 5 items and count 2, slot 0 swaps with 0..4, then slot 1
            // with 1..4, and the loop stops.
            int j = rand.Next( x, i );
            T tmp = list[x];
            list[x] = list[j];
            list[j] = tmp;
            count--;
            // Only an exact hit on zero stops early, so a count of zero or less shuffles the whole
            // list.
            if( count == 0 )
            {
                break;
            }
        }
    }

    public static void InPlaceShufflePartial<T>( this T[] array, int count )
    {
        for( int i = array.Length, x = 0; x < i - 1; x++ )
        {
            int j = rand.Next( x, i );
            T tmp = array[x];
            array[x] = array[j];
            array[j] = tmp;
            count--;
            if( count == 0 )
            {
                break;
            }
        }
    }

    public static void InPlaceShufflePartial<T>( this T[] array, int count, int start = 0 )
    {
        // Same as the overload above, but begins at start and leaves earlier elements in place.
        for( int i = array.Length, x = start; x < i - 1; x++ )
        {
            int j = rand.Next( x, i );
            T tmp = array[x];
            array[x] = array[j];
            array[j] = tmp;
            count--;
            if( count == 0 )
            {
                break;
            }
        }
    }
}
