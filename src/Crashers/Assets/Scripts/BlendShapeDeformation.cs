/*
 * Keeps a table of blend shape weights for each deformable part of a car and turns collisions into
 * dents by raising those weights. The table is seeded either from the weights the skinned meshes
 * currently show or from a BlendshapeData. Deform asks the view's hit box for the impacted side
 * and a force share per precision point. It converts each share into a weight, adds that weight to
 * every part that has the matching blend shape, and writes all weights to the renderers clamped to
 * 0..100. Blend shape names are always the side name, "_" and a precision point, and entry i of
 * the weight list belongs to View.DeformableParts[i].
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Crashers
{
	public class BlendShapeDeformation
	{
		private			 const float							DEFAULT_IMPACTFORCE							=	50.0f;
		private			 const string							LOG_TAG										=	"BlenshapeDeformation";
		/// <summary>
		/// Multiplies every weight Deform computes; at 1.0 it leaves the weight unchanged.
		/// </summary>
		private 		 const float							BlendShapeWeightFactor						=	1.0f;
		

		private 		 CarView								View										=	null;
		/// <summary>
		/// Only when this is true does Deform store the last side and force shares in the public
		/// fields below and log them.
		/// </summary>
		private 		 bool									DEBUG_MODE									=	false;
		
		// shared by model and view
		public 			HitBox.Side								_lastCalculatedSide							=	HitBox.Side.Front;
		/// <summary>
		/// Stays null until Deform runs with DEBUG_MODE set.
		/// </summary>
		public 			float[]									_lastCalculatedForceDistribution;

		/// <summary>
		/// Maps each side to its precision points in a fixed order, because Deform turns the i-th
		/// force share into the i-th name here. Sides with no entry are skipped by loading, Deform
		/// and Reset.
		/// </summary>
		private 				Dictionary<HitBox.Side, List<string>>	BlendShapeNameLookUpTable					=	null;

		private List<Dictionary<string, float>>					_blendShapeWeights							=	null;				// contains blend shapes for all carparts, order must be the same as in the carview script.
		public List<Dictionary<string, float>> BlendShapeWeights { get { return _blendShapeWeights; } }

		
		/// <summary>
		/// Seeds the weights from what the part renderers currently show.
		/// </summary>
		public BlendShapeDeformation(CarView carView)
		{
			View 			= 	carView;
			GenerateLoadLookUpTable();
			LoadBlendShapeWeights(carView);
		}

		/// <summary>
		/// Seeds the weights from saved data, so the number of parts comes from the data, not from
		/// the view.
		/// </summary>
		public BlendShapeDeformation(CarView carView, BlendshapeData data)
		{
			View 			= 	carView;
			GenerateLoadLookUpTable();
			LoadBlendShapeWeights(data);
		}

		





		private void GenerateLoadLookUpTable()
		{
			BlendShapeNameLookUpTable									=	new Dictionary<HitBox.Side, List<string>>();
			BlendShapeNameLookUpTable.Add( HitBox.Side.Front, 			new List<string>() { "Left", "Center", "Right" });
			BlendShapeNameLookUpTable.Add( HitBox.Side.RoofFront, 		new List<string>() { "Left", "Center", "Right" });
			BlendShapeNameLookUpTable.Add( HitBox.Side.Back,			new List<string>() { "Front", "Center", "Back"  });
			BlendShapeNameLookUpTable.Add( HitBox.Side.RoofBack,		new List<string>() { "Front", "Center", "Back"  });
			BlendShapeNameLookUpTable.Add( HitBox.Side.Left,			new List<string>() { "Front", "Center", "Back"  });
			BlendShapeNameLookUpTable.Add( HitBox.Side.Right,			new List<string>() { "Front", "Center", "Back"  });
		}

		/// <summary>
		/// Only names the mesh really defines (index &gt;= 0) become keys, so a part's dictionary
		/// lists only its own blend shapes. For example, a part whose mesh has only "Left_Front"
		/// gets that single key. AddToBlendShapeWeights relies on this to touch only the parts that
		/// can show a dent.
		/// </summary>
		private void LoadBlendShapeWeights( CarView carView ) 
		{
			_blendShapeWeights						 					=	new List<Dictionary<string, float>>();

			for (int i = 0; i < carView.DeformableParts.Count; i++)		// iterate over each part
			{
				SkinnedMeshRenderer	skinnedMeshRenderer					=	carView.DeformableParts[i];
				_blendShapeWeights.Add(new Dictionary<string, float>());
				
				foreach ( HitBox.Side side in Enum.GetValues(typeof(HitBox.Side)) )			// load each precisionpoint of a side
				{
					if( !BlendShapeNameLookUpTable.ContainsKey(side) )
						continue;

					foreach( string precisionPoint in BlendShapeNameLookUpTable[side] )
					{					
						string blendShapeName						=	GetBlendShapeName( side, precisionPoint );
						int shapeIndex								=	GetBlendShapeIndex( blendShapeName, skinnedMeshRenderer );
						
						if( shapeIndex >= 0 )
							_blendShapeWeights[i][blendShapeName]	=	skinnedMeshRenderer.GetBlendShapeWeight(shapeIndex);
					}
				}
			}
		}

		/// <summary>
		/// Copies only names the lookup table can build and the data entry holds. Any other keys in
		/// the data are dropped.
		/// </summary>
		private void LoadBlendShapeWeights( BlendshapeData data )
		{
			_blendShapeWeights						 					=	new List<Dictionary<string, float>>();
	
			for (int i = 0; i < data.BlendshapeWeights.Count; i++)		// iterate over each part
			{
				_blendShapeWeights.Add(new Dictionary<string, float>());
				
				foreach ( HitBox.Side side in Enum.GetValues(typeof(HitBox.Side)) )			// load each precisionpoint of a side
				{
					if( !BlendShapeNameLookUpTable.ContainsKey(side) )
						continue;

					foreach( string precisionPoint in BlendShapeNameLookUpTable[side] )
					{					
						string	blendShapeName						=	GetBlendShapeName( side, precisionPoint );
						
						if( data.BlendshapeWeights[i].ContainsKey(blendShapeName) )
							_blendShapeWeights[i][blendShapeName]	=	data.BlendshapeWeights[i][blendShapeName];
					}
				}
			}
		}


		// ---------- deformation ----------
		
		public void Deform( CrashCollision collision, float impactForce )
		{
			// Contacts on the CarPart layer are left out. With no contact left, nothing deforms,
			// which also keeps the debug ListToString call below from seeing an empty list.
			List<Vector3> contactPoints 				= 	collision.GetContactsExceptLayer("CarPart");

			if( contactPoints.Count == 0 )
				return;

			HitBox.Side impactedSide					=   View.DeformationHitBox.GetImpactedHitArea(contactPoints);
			// If this list is longer than the side's lookup list, GetBlendShapeName throws for the
			// extra index. If it is shorter, the later precision points get no weight.
			List<float>	blendShapePriceList				=	View.DeformationHitBox.GetHitForces( View.DeformationPrecision, contactPoints, impactedSide );	// has to have the same length as blendshapenamelookuptable

			if( DEBUG_MODE )
			{
				_lastCalculatedSide						=	impactedSide;
				_lastCalculatedForceDistribution		=	blendShapePriceList.ToArray();

				Debug.Log("Impact at " + ListToString( collision.GetContactsExceptLayer("CarPart") ) );
				Debug.Log("Calculated Side: " + _lastCalculatedSide );
				Debug.Log(" Calculated Force distribution: " + ArrayToString(_lastCalculatedForceDistribution) );
			}

			// Runs after the debug logging, so an impact on a side with no lookup entry is still
			// logged but changes nothing.
			if( !BlendShapeNameLookUpTable.ContainsKey(impactedSide) )
				return;

			for (int i = 0; i < blendShapePriceList.Count; i++)			// iterate over the blendshapes
			{
				string	blendShapeName								=	GetBlendShapeName( impactedSide, i );

				// Example: impactForce 50, MetalResistance 25 and a share of 0.4 give (50 / 25) *
				// 0.4 * 1.0 = 0.8 added to that blend shape.
				float	weight										=	CalculateBlendShapeWeight( impactForce, blendShapePriceList[i] ) * BlendShapeWeightFactor;

				AddToBlendShapeWeights( blendShapeName, weight );
				// Called once per precision point, so all renderers are rewritten after each
				// addition. The end state matches a single call after the loop.
				ApplyWeightsToRenderers();
			}
		}

		
		/// <summary>
		/// The weight grows linearly with impact force and falls with the view's metal resistance.
		/// </summary>
		private float CalculateBlendShapeWeight( float impactForce, float hitBoxFactor )
		{
			return (impactForce / View.MetalResistance) * hitBoxFactor;
		}

		/// <summary>
		/// The stored sum is not clamped, so a table value can pass 100. Only the value written to
		/// the renderer is limited, and Reset brings the stored value back to zero.
		/// </summary>
		private void AddToBlendShapeWeights( string blendShapeName, float weight )
		{
			for (int i = 0; i < _blendShapeWeights.Count; i++)
			{
				if( _blendShapeWeights[i].ContainsKey(blendShapeName) )
					_blendShapeWeights[i][blendShapeName]	+= weight;
			}
		}
		
		/// <summary>
		/// Overwrites the weight in every part holding the name, instead of adding to it.
		/// </summary>
		private void SetWeightOfBlendShapes( string blendShapeName, float weight )
		{
			for (int i = 0; i < _blendShapeWeights.Count; i++)
			{
				if( _blendShapeWeights[i].ContainsKey(blendShapeName) )
					_blendShapeWeights[i][blendShapeName] = weight;
			}
		}		
		
		/// <summary>
		/// Walks View.DeformableParts and reads _blendShapeWeights at the same index, so the weight
		/// list needs at least as many entries as there are parts.
		/// </summary>
		private void ApplyWeightsToRenderers()
		{
			for (int i = 0; i < View.DeformableParts.Count; i++)
			{
				SkinnedMeshRenderer	skinnedMeshRenderer					=	View.DeformableParts[i];

				foreach( string blendShapeName in _blendShapeWeights[i].Keys)
				{
					float weight 									=	_blendShapeWeights[i][blendShapeName];

					ApplyWeightToRenderer( skinnedMeshRenderer, blendShapeName, weight );
				}
			}
		}
		
		private void ApplyWeightToRenderer( SkinnedMeshRenderer skinnedMeshRenderer, string blendShapeName, float weight )
		{
			// For example, 130 is written as 100 and -5 as 0. A name the mesh lacks (index -1) is
			// skipped.
			float	clampedWeight							=	Mathf.Clamp(weight, 0.0f, 100.0f);
			int		skinnedShapeIndex 						=	skinnedMeshRenderer.sharedMesh.GetBlendShapeIndex( blendShapeName );

			if( skinnedShapeIndex >= 0 )
				skinnedMeshRenderer.SetBlendShapeWeight(skinnedShapeIndex, clampedWeight);
		}


		// ---------- editor ----------

		public void Reset()
		{
			// Walks the weight list and reads View.DeformableParts at the same index. It zeroes
			// both the stored value and the renderer for each known name of each part.
			for (int i = 0; i < _blendShapeWeights.Count; i++)			// iterate over carparts
			{
				SkinnedMeshRenderer	skinnedMeshRenderer					=	View.DeformableParts[i];
				
				foreach ( HitBox.Side side in Enum.GetValues(typeof(HitBox.Side)) )			// iterate over the blendshapes
				{
					if( !BlendShapeNameLookUpTable.ContainsKey(side) )
						continue;

					foreach( string precisionPoint in BlendShapeNameLookUpTable[side] )
					{
						string blendShapeName						=	GetBlendShapeName( side, precisionPoint );

						if( _blendShapeWeights[i].ContainsKey(blendShapeName) )
						{
							_blendShapeWeights[i][blendShapeName] = 0.0f;
							ApplyWeightToRenderer(skinnedMeshRenderer, blendShapeName, 0.0f);
						}
					}
				}
			}
		}


		/// <summary>
		/// Unity returns -1 when the mesh has no blend shape of that name.
		/// </summary>
		private static int 		GetBlendShapeIndex( string blendShapeName, SkinnedMeshRenderer	skinnedMeshRenderer )
		{
			Mesh carMesh 				=	skinnedMeshRenderer.sharedMesh;
			return 						carMesh.GetBlendShapeIndex( blendShapeName );
		}

		/// <summary>
		/// Example: side Front and index 2 give "Front_Right".
		/// </summary>
		private		string GetBlendShapeName( HitBox.Side side, int lookUpIndex )
		{
			return side.ToString() + "_" + BlendShapeNameLookUpTable[side][lookUpIndex];
		}

		private		string GetBlendShapeName( HitBox.Side side, string precisionPoint )
		{
			return side.ToString() + "_" + precisionPoint;
		}

		// ---------- logger ----------
		
		private string ArrayToString( float[] floats )
		{
			// Joins the values with " / ", for example {0.2, 0.5} becomes "0.2 / 0.5". At least
			// one element is needed, because the last element is read without a check.
			string result 	= string.Empty;

			for (int i = 0; i < floats.Length - 1; i++)
				result 	+= floats[i] + " / ";

			result 			+= floats[floats.Length - 1];

			return result;
		}
		
		/// <summary>
		/// Same joining as ArrayToString, and it also needs a non-empty list.
		/// </summary>
		private string ListToString<T> (List<T> list)
		{
			string result 	=	string.Empty;
			
			for (int i = 0; i < list.Count -1; i++)
				result 	+= 	list[i] + " / ";
			
			result 			+= 	list[list.Count-1];
			
			return result;
		}
	}
}
