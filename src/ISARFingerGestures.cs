using UnityEngine;

using System.Runtime.InteropServices;
[System.Flags]
public enum DistanceUnit {
	Pixels = 0,
	Centimeters = 1,
	Inches = 2
}

public class ISARFingerGestures {
	// Can be used for any dimension.
	[System.Flags]
	public enum SwipeDirection
	{
		Right = (1<<0),
		Left = (1<<1),
		Up = (1<<2),
		Down = (1<<3),
		UpperLeftDiagonal = (1<<4),
		UpperRightDiagonal = (1<<5),
		LowerRightDiagonal = (1<<6),
		LowerLeftDiagonal = (1<<7),
		
		// composite values
		None = 0,
		Vertical = Up | Down,
		Horizontal = Left | Right,
		Cross = Left | Right | Up | Down,
		UpperDiagonals = UpperLeftDiagonal | UpperRightDiagonal,
		LowerDiagonals = LowerRightDiagonal | LowerLeftDiagonal,
		Diagonals = UpperDiagonals | LowerDiagonals,
		All = Cross | Diagonals
	}

	static readonly SwipeDirection[] AngleToDirectionMap = new SwipeDirection[] {
		SwipeDirection.Right,
		SwipeDirection.UpperRightDiagonal,
		SwipeDirection.Up,
		SwipeDirection.UpperLeftDiagonal,
		SwipeDirection.Left,
		SwipeDirection.LowerLeftDiagonal,
		SwipeDirection.Down,
		SwipeDirection.LowerRightDiagonal
	};

	//   90
	//  135 \ | / 45  
	//  --------------
	//  180 / | \ 0
	//      270

	public static SwipeDirection GetSwipeDirection( Vector2 dir, float tolerance )
	{
		// tolerance in [0,1]:  0 => angle = 0;  
		// 1 =>   angle = 22.5  ( 360 / 2*8 = 22.5 ) which is half the angular space covered by each supported direction
		// Must be positive
		float angle = Mathf.Max( Mathf.Clamp01(tolerance) * 22.5f, 0.0001f );

		// should be in [0,360] range, measured starting from right direction and spinning counter-clockwise
		float a = NormalizeAngle360( Mathf.Rad2Deg * Mathf.Atan2( dir.y, dir.x ) );
		
		if( a >= (360-22.5f))
			a -= 360f;
		
		for( int i = 0; i < 8; ++i )
		{
			float dirAngle = 45 * i;

			// does current angle lie inside the range spanned by current direction?
			if( a <= dirAngle + 22.5f )
			{
				// if so, check if it's within tolerance limits
				
				float min = dirAngle - angle;
				float max = dirAngle + angle;
				
				if( a >= min && a <= max )
					return AngleToDirectionMap[i];
				else
					break;
			}
		}
		
		return SwipeDirection.None;
	}

	// Note: Max tolerance (right up to 22.5 degs) will be used in this case
	public static SwipeDirection GetSwipeDirection( Vector2 dir )
	{
		return GetSwipeDirection( dir, 1.0f );
	}

	// returns signed angle in the [-pi, pi] range
	public static float SignedAngle( Vector2 from, Vector2 to )
	{
		// see formula here: http://www.gamedev.net/community/forums/topic.asp?topic_id=385103
		float cross = from.x * to.y - from.y * to.x;
		
		return Mathf.Atan2( cross, Vector2.Dot( from, to ) );
	} 
	
	// normalizes angle to [0, +360] range
	public static float NormalizeAngle360( float angleInDegrees )
	{
		angleInDegrees = angleInDegrees % 360.0f;
		
		if( angleInDegrees < 0 )
			angleInDegrees += 360.0f;
		
		return angleInDegrees;
	}

	// Set to > 0 to override internal DPI.
	public static float ScreenDPI {
		get {
			if( screenDPI <= 0 )
			{
				screenDPI = Screen.dpi;
				
				// Screen.dpi returns 0 if it's unable to determine proper DPI (ie. desktop standalone builds)
				if( screenDPI <= 0 )
					screenDPI = DESKTOP_SCREEN_STANDARD_DPI;

				screenDPI = screenDPI * 0.8f;
			}			
			return screenDPI;
		}
		
		set {
			screenDPI = value;
		}
	}

	static float screenDPI = 0;
	
	private const float DESKTOP_SCREEN_STANDARD_DPI = 96;
	private const float INCHES_TO_CENTIMETERS = 2.54f;
	private const float CENTIMETERS_TO_INCHES = 1 / 2.54f;

	public static float Convert( float distance, DistanceUnit fromUnit, DistanceUnit toUnit ) {
		float dpi = ScreenDPI;

		float tmp = 0;

		switch( fromUnit )
		{
		case DistanceUnit.Centimeters:
			tmp = distance * CENTIMETERS_TO_INCHES * dpi;
			break;

		case DistanceUnit.Inches:
			tmp = distance * dpi;
			break;

		default:
			tmp = distance;
			break;
		}

		switch( toUnit )
		{
		case DistanceUnit.Inches:
			return tmp / dpi;

		case DistanceUnit.Centimeters:
			return ( tmp / dpi ) * INCHES_TO_CENTIMETERS;

		case DistanceUnit.Pixels:
			return tmp;
		}

		return tmp;
	}

	public static Vector2 Convert( Vector2 v, DistanceUnit fromUnit, DistanceUnit toUnit ) {
		return new Vector2( Convert( v.x, fromUnit, toUnit ), Convert( v.y, fromUnit, toUnit ) );
	}
}

public static class FingerGesturesExtensions {
	public static string Abreviation( this DistanceUnit unit )
	{
		switch( unit )
		{
		case DistanceUnit.Centimeters: return "cm";
		case DistanceUnit.Inches: return "in";
		case DistanceUnit.Pixels: return "px";
		default:
			return unit.ToString();
		}
	}

	public static float Convert( this float value, DistanceUnit fromUnit, DistanceUnit toUnit ) {
		return ISARFingerGestures.Convert( value, fromUnit, toUnit );
	}

	public static float In( this float valueInPixels, DistanceUnit toUnit ) {
		return valueInPixels.Convert( DistanceUnit.Pixels, toUnit );
	}

	public static float Centimeters( this float valueInPixels ) {
		return valueInPixels.In( DistanceUnit.Centimeters );
	}
	
	public static float Inches( this float valueInPixels ) {
		return valueInPixels.In( DistanceUnit.Inches );
	}

	public static Vector2 Convert( this Vector2 v, DistanceUnit fromUnit, DistanceUnit toUnit ) {
		return ISARFingerGestures.Convert( v, fromUnit, toUnit );
	}

	public static Vector2 In( this Vector2 vecInPixels, DistanceUnit toUnit ) {
		return vecInPixels.Convert( DistanceUnit.Pixels, toUnit );
	}
	
	public static Vector2 Centimeters( this Vector2 vecInPixels ) {
		return vecInPixels.In( DistanceUnit.Centimeters );
	}
	
	public static Vector2 Inches( this Vector2 vecInPixels ) {
		return vecInPixels.In( DistanceUnit.Inches );
	}
}
