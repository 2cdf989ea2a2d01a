/*
 * Resizes and crops Texture2D pixel data on the CPU and writes the result back into the same
 * texture. Crop trims to an aspect ratio around the centre. ScaleAndCrop fills a target size by
 * scaling the limiting side and centring the crop, while Scale simply stretches. The power-of-two
 * methods pick a size and call Scale. ScaleBilinear and ScalePoint map each destination pixel to
 * the source position offset + index * ratio.
 */
using UnityEngine;
using Feedback = Happy.Feedback_.Feedback;
using Debug = UnityEngine.Debug;

namespace Happy.Utils
{
	public static class TextureUtils
	{
		public static void Crop(this Texture2D tex, float aspectRatio, float tolerance=0.001f) {
			float origAspectRatio = (float)tex.width/(float)tex.height;
			if (Mathf.Abs(origAspectRatio-aspectRatio) < tolerance) return;

			int croppedWidth, croppedHeight, cropX, cropY;
			// A wider source keeps its full height and trims its width; a taller one keeps its
			// full width and trims its height. E.g. 400x200 cropped to ratio 1 gives 200x200 with
			// cropX = (400-200)/2 = 100.
			if (origAspectRatio > aspectRatio) {
				croppedWidth = Mathf.RoundToInt(tex.height * aspectRatio);
				croppedHeight = tex.height;
				cropX = (tex.width - croppedWidth)/2;
				cropY = 0;
			} else {
				croppedWidth = tex.width;
				croppedHeight = Mathf.RoundToInt(tex.width/aspectRatio);
				cropX = 0;
				cropY = (tex.height-croppedHeight)/2;
			}

			Color32[] origPixels = tex.GetPixels32();
			Color32[] croppedPixels = new Color32[croppedWidth * croppedHeight];
			for (int y= 0; y<croppedHeight; y++) {
				for (int x=0; x<croppedWidth; x++) {
					int pos = x + y*croppedWidth;
					// Adds the crop offsets and steps rows by the original width, because
					// origPixels is laid out row by row at that width.
					int origPos = x + cropX + (y + cropY) * tex.width;
					croppedPixels[pos] = origPixels[origPos];
				}
			}
			// Resize changes the dimensions but leaves pixel content undefined, so the prepared
			// array is written with SetPixels32 and uploaded with Apply.
			tex.Resize(croppedWidth, croppedHeight);
			tex.SetPixels32(croppedPixels);
			tex.Apply();
		}

		public static void ScaleAndCrop(this Texture2D tex, int newWidth, int newHeight, bool bilinear = true) {
			if (tex.width == newWidth && tex.height == newHeight) return;
			float origAspectRatio = (float)tex.width/(float)tex.height;
			float newAspectRatio = (float)newWidth/(float)newHeight;
			Color32[] origPixels = tex.GetPixels32();
			Color32[] newPixels = new Color32[newWidth*newHeight];

			Vector2 sOffset = Vector2.zero;
			Vector2 sdRatio = Vector2.zero;

			int offsetFix = bilinear ? 1 : 0; //bilinear method interpolates between area, so we need to reduce our dimensions by 1

			// Uses the same choice of side as Crop. E.g. 400x200 scaled to 100x100 with bilinear
			// gives sdRatio.y = 199/100 = 1.99 and croppedWidth = 200. That yields sdRatio.x =
			// 199/100 = 1.99 and sOffset.x = floor((400-199)/2) = 100.
			if (origAspectRatio > newAspectRatio) {
				sdRatio.y = (tex.height - offsetFix)/(float)newHeight;
				sOffset.y = 0;
				int croppedWidth = Mathf.FloorToInt(tex.height * (float)newWidth/(float)newHeight);
				sdRatio.x = (float)(croppedWidth - offsetFix)/(float)newWidth;
				sOffset.x = Mathf.FloorToInt((tex.width - (croppedWidth-offsetFix))/2f);
			} else {
				sdRatio.x = (float)(tex.width - offsetFix)/(float)newWidth;
				sOffset.x = 0;
				int croppedHeight = Mathf.FloorToInt(tex.width * (float)newHeight/(float)newWidth);
				sdRatio.y = (float)(croppedHeight - offsetFix)/(float)newHeight;
				sOffset.y = Mathf.FloorToInt((tex.height - (croppedHeight-offsetFix))/2f);
			}
			if (bilinear) {
				ScaleBilinear(origPixels,tex.width,tex.height,newPixels,newWidth,newHeight, sOffset, sdRatio);
			} else {
				ScalePoint(origPixels,tex.width,tex.height,newPixels,newWidth,newHeight, sOffset, sdRatio);
			}
			tex.Resize(newWidth, newHeight);
			tex.SetPixels32(newPixels);
			tex.Apply();
		}

		/// <summary>
		/// Returns the same texture object it modified, so calls can be chained.
		/// </summary>
		public static Texture2D Scale(this Texture2D tex, int newWidth, int newHeight, bool bilinear = true) {
			Feedback.Info("Utils", "Scaling texture from {0}x{1} to {2}x{3}...", tex.width, tex.height, newWidth, newHeight);
			if (tex.width == newWidth && tex.height == newHeight) {
				Feedback.Log("Utils", "texture already has correct size, not scaling");
				return tex;
			}
			Color32[] texColors = tex.GetPixels32();
			Color32[] newColors = new Color32[newWidth*newHeight];

			Vector2 sRatio;

			if (bilinear) {
				// Bilinear sampling also reads column sx+1 and row sy+1, so the ratios use width-1
				// and height-1. E.g. a width of 256 scaled to 128 gives 255/128 ≈ 1.992, and the
				// last sample at ≈ 253.01 reads columns 253 and 254.
				sRatio = new Vector2((float)(tex.width - 1)/newWidth, (float)(tex.height - 1)/newHeight);
				ScaleBilinear(texColors, tex.width, tex.height, newColors, newWidth, newHeight, Vector2.zero, sRatio);
			} else {
				sRatio = new Vector2((float)tex.width/newWidth, (float)tex.height/newHeight);
				ScalePoint(texColors, tex.width, tex.height, newColors, newWidth, newHeight, Vector2.zero, sRatio);

			}
			tex.Resize(newWidth, newHeight);
			tex.SetPixels32(newColors);
			tex.Apply();
			return tex;
		}

		public static Texture2D ScaleToClosestPowerOfTwo(this Texture2D tex, bool quadratic = false, bool bilinear = true) {
			int newWidth = Mathf.ClosestPowerOfTwo(tex.width);
			int newHeight = Mathf.ClosestPowerOfTwo(tex.height);
			if (quadratic) { 
				// Square mode averages the two power-of-two sizes and takes the closest power of
				// two; e.g. 512 and 128 give 256 + 64 = 320, whose closest power of two is 256.
				newWidth = newHeight = Mathf.ClosestPowerOfTwo(newWidth/2 + newHeight/2);
			}
			Scale(tex, newWidth, newHeight, bilinear);
			return tex;
		}

		public static Texture2D ScaleToNextPowerOfTwo(this Texture2D tex, bool quadratic = false, bool bilinear = true) {
			int newWidth = Mathf.NextPowerOfTwo(tex.width);
			int newHeight = Mathf.NextPowerOfTwo(tex.height);
			
			if (quadratic) { 
				// Square mode takes the larger side, so neither dimension shrinks below its next
				// power of two.
				newWidth = newHeight = Mathf.Max(newWidth, newHeight);
			}
			
			Scale(tex, newWidth, newHeight, bilinear);

			return tex;
		}

		/// <summary>
		/// Blends rows sy and sy+1 by the fraction sr, and columns sx and sx+1 within each row by
		/// xr. E.g. a source x of 3.25 gives sx = 3 and xr = 0.25, which is 75% of column 3 and 25%
		/// of column 4.
		/// </summary>
		private static void ScaleBilinear(Color32[] source,int sWidth, int sHeight, Color32[] dest, int dWidth, int dHeight, Vector2 sOffset, Vector2 sdRatio) {
			for (int y = 0; y < dHeight; y++) {
				int sy = (int)Mathf.Floor(sOffset.y + y*sdRatio.y);
				int op1 = (sy)*sWidth;
				int op2 = (sy+1) * sWidth;
				int dop = y*dWidth;
				float sr = sOffset.y + y*sdRatio.y - sy;
				for (int x = 0; x < dWidth; x++) {
					int sx = (int)Mathf.Floor(sOffset.x + x*sdRatio.x);
					float xr = sOffset.x + x*sdRatio.x - sx;
					int o = dop + x;
					dest[o] = Color32.Lerp(
						Color32.Lerp(source[op1 + sx],source[op1 + sx + 1], xr),
						Color32.Lerp(source[op2 + sx],source[op2 + sx + 1], xr),
						sr
					);
				}
			}
		}

		private static void ScalePoint(Color32[] source,int sWidth, int sHeight, Color32[] dest, int dWidth, int dHeight, Vector2 sOffset, Vector2 sdRatio) {
			for (int y = 0; y < dHeight; y++) {
				// Nearest sample by truncation: the source row is the truncated y position times
				// sWidth, and the column adds the x offset and x times the ratio before the whole
				// sum is truncated.
				int sdy = (int)(sOffset.y + sdRatio.y*y) * sWidth;
				int dop = y * dWidth;
				for (int x = 0; x < dWidth; x++) {
					dest[dop + x] = source[(int)(sdy + sOffset.x + sdRatio.x*x)];
				}
			}
		}
	}
}
