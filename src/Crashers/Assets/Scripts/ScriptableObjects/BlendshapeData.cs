/*
 * Stores blend shape weights per part, keyed by side name, "_" and a precision point, the same
 * scheme BlendShapeDeformation uses. Parts are added in order with AddPart, and the part index
 * must exist before a side is added or a weight is set. AddSideToPart creates a zero entry for
 * each precision point of a side. SetWeightOfBlendshape picks a precision point by its index in
 * the side's list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{
	public class BlendshapeData
	{
		public				List<Dictionary<string, float>>	BlendshapeWeights;

		public 				List<string> PrecisionPointsFrontBack = new List<string>{"Left","Center","Right"};
		public 				List<string> PrecisionPointsLeftRight = new List<string>{"Front","Center","Back"};
		
		
		public BlendshapeData()
		{
			BlendshapeWeights				=	new List<Dictionary<string, float>>();
		}
		
		public void AddPart()
		{
			BlendshapeWeights.Add(new Dictionary<string, float>());
		}
		
		public void AddSideToPart( HitBox.Side side, int part )
		{
			List<string>		currentPrecisionPoints;
			
			// Front and Back use Left/Center/Right. Left, Right and every other side use
			// Front/Center/Back.
			switch (side)
			{
				case HitBox.Side.Front:		currentPrecisionPoints			=	PrecisionPointsFrontBack;	break;
				case HitBox.Side.Back:		currentPrecisionPoints			=	PrecisionPointsFrontBack;	break;
				case HitBox.Side.Left:		currentPrecisionPoints			=	PrecisionPointsLeftRight;	break;
				case HitBox.Side.Right:		currentPrecisionPoints			=	PrecisionPointsLeftRight;	break;
				default:					currentPrecisionPoints			=	PrecisionPointsLeftRight;	break;
			}

			foreach(string precisionPoint in currentPrecisionPoints)
			{
				string		blendShapeName									=	side.ToString() + "_" + precisionPoint;
				BlendshapeWeights[part][blendShapeName]	= 0.0f;
			}

		}

		public void SetWeightOfBlendshape( int part, HitBox.Side side, int precisionPoint, float value )
		{
			// Only Front and Back use the Left/Center/Right list. For example, side Left with
			// index 2 writes "Left_Back", creating the key if it is missing.
			List<string> precisionPoints						=	(side == HitBox.Side.Front || side == HitBox.Side.Back) ? PrecisionPointsFrontBack : PrecisionPointsLeftRight;
			string blendshapeName 								= 	side.ToString() + "_" + precisionPoints[precisionPoint];
			BlendshapeWeights[part][blendshapeName] 			= 	value;
		}
	}

}
