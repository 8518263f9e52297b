using System;
using UnityEngine;

public class GMath
{
	public static Vector3 MultVector3(Vector3 a , Vector3 b)
	{
		return new Vector3( a.x * b.x , a.y * b.y , a.z * b.z );
	}

	/// <summary>
	/// 50 : 50.
	/// </summary>
	public static bool RandomBool()
	{
		// The >= makes true slightly more likely than even, because Random.value can return
		// exactly 0.5.
		return 0.5f >= UnityEngine.Random.value;
	}

	/// <summary>
	/// Vector3s the random negative.
	/// </summary>
	/// <returns>The random negative.</returns>
	public static Vector3 RandomVector3( float x ,float y , float z)
	{
		return new Vector3(x * UnityEngine.Random.value * OneOrNegativeone() , y * UnityEngine.Random.value * OneOrNegativeone(), z * UnityEngine.Random.value * OneOrNegativeone());
	}

	public static int OneOrNegativeone()
	{
		// Random.value can be exactly 0.5, which gives 0. That component of RandomVector3 then
		// comes out zero.
		return Math.Sign( UnityEngine.Random.value - 0.5f );
	}

	/// <summary>
	/// Each call moves source one step. Below begin it moves up, above end it moves down, and in
	/// between it keeps the signed speed given.
	/// </summary>
	public static Vector3 PingPong( Vector3 source , Vector3 begin , Vector3 end , Vector3 speed )
	{
		//X
		int signX = PingPongSign( source.x , begin.x , end.x);
		float speedX = signX == 0 ? speed.x : signX * Mathf.Abs( speed.x );
		//Y
		int signY = PingPongSign( source.y , begin.y , end.y);
		float speedY = signY == 0 ? speed.y : signY * Mathf.Abs( speed.y );
		//Z
		int signZ = PingPongSign( source.z , begin.z , end.z);
		float speedZ = signZ == 0 ? speed.z : signZ * Mathf.Abs( speed.z );

		return source + new Vector3( speedX , speedY , speedZ );
	}

	static int PingPongSign( float source , float begin , float end )
	{
		if ( source <= begin ) {
			return 1;
		}
		if( source >= end )
		{
			return -1;
		}
		return 0;
	}

	/// An array of probabilities, for example {20,30,60}.
	public static int Ratio(params int[] args)
	{
		// The running sums go into a copy, so the caller's weights stay as given.
		args = (int[])args.Clone();
		int last = 0;
		
		for( int i = 0 ; i < args.Length ; i++)
		{
			args[i] = args[i]+last;
			last = args[i];
		}
		
		// Int Range excludes the maximum, so the roll is 1..last and each bucket gets its weight.
		int value =  UnityEngine.Random.Range(1 , last + 1);
		
		last = 0;
		for(; value > args[last]; last++);
		return last;
	}
}
