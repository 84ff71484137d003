/*
 * Lists the set bit positions in ascending order among the lowest p_nMax bits: 10 (binary 1010)
 * gives [1, 3].
 */
using UnityEngine;
using System.Collections.Generic;

public class FromBinaryToList : MonoBehaviour
{
	public static List< int >
	Comvert( int p_nBinary, int p_nMax = 32 )
	{
		List< int > list = new List< int >();

		for ( int i = 0; i < p_nMax; i++ )
		{
			int nBit = p_nBinary & ( 1 << i );

			if ( nBit != 0 )
			{
				list.Add( i );
			}
		}

		return ( list );
	}
}
