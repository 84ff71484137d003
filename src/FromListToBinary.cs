/*
 * Packs bit positions into a mask. Positions wrap modulo 32, and any -1 entry makes the result -1.
 */
using UnityEngine;
using System.Collections.Generic;

public class FromListToBinary : MonoBehaviour
{
	public static int
	Comvert( List< int > p_nList )
	{
		int binary = 0;

		foreach ( int val in p_nList )
		{
			if ( val == -1 )
			{
				return ( -1 );
			}

			binary |= ( 1 << ( val & 0x1f ) );
		}
		
		return ( binary );
	}
}
