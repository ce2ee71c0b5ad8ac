/*
 * Wraps a Direct3D effect loaded from file and feeds it values by parameter semantic. Load
 * compiles the effect, sorts its parameters into camera-level globals, per-object values and
 * world-matrix handles, and lists its techniques, so it must run before the other methods. Per
 * draw, SetGlobalParam pushes camera and render-target values, then SetEffect or SetParam supply
 * per-object values and the matrices derived from RXCore's current World and OldWorld. Begin,
 * BeginPass, EndPass and End wrap the effect's pass calls, and a static lock shared by every
 * instance turns them into no-ops.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Threading;

namespace RXEngine
{
	public class RXEffect 
	{
		private Effect mEffect;
		/// <summary>
		/// Camera-level parameters keyed by semantic; SetGlobalParam fills them from RXCore.Camera,
		/// the world matrix and render target 0.
		/// </summary>
		private Dictionary<string, EffectHandle> mGlobalParams;
		/// <summary>
		/// Every other parameter that has a semantic, except the two shadow maps, keyed by that
		/// semantic; callers supply these by the same string through SetEffect or SetParam.
		/// </summary>
		private Dictionary<string, EffectHandle> mObjectParams;

		//system param below , handle quick
		private EffectHandle mWorld;
		/// <summary>
		/// Each handle stays null when the effect has no parameter of that semantic; SetEffect
		/// skips null ones.
		/// </summary>
		private EffectHandle mOldWorld;
		private EffectHandle mWorldView;
		private EffectHandle mWorldViewProjection;
		private EffectHandle mOldWorldViewProjection;

		/// <summary>
		/// Technique names and handles in the order Load found them; Load makes only the first one
		/// current.
		/// </summary>
		string[] mTechnique ;
		EffectHandle[]	mTechniquehandle ;
		public RXEffect()
		{
			mGlobalParams = new Dictionary<string, EffectHandle>();
			mObjectParams = new Dictionary<string, EffectHandle>();
		}

		public void Load(string effect)
		{
			// FromFile reports compile messages through err, and any non-empty text is logged.
			string err = "";
			mEffect = Effect.FromFile(RXCore.RXDevice, effect,null, null,ShaderFlags.None,null,out err);
			if (err!="")
		    {
				RXCore.Log.WriteLine(err);
			 }
			EffectDescription ed = mEffect.Description;
			// Parameters are sorted by semantic, not by name. Dictionary.Add throws on a repeated
			// key, so two parameters in the same group must not share a semantic.
			for (int i = 0; i < ed.Parameters; i++)
			{
				EffectHandle handle = mEffect.GetParameter(null, i);
				ParameterDescription desc = mEffect.GetParameterDescription(handle);
				string sp = desc.Semantic;

				{
					if ((sp=="Projection")
						|| (sp=="View")
						|| (sp=="ViewProjection")|| (sp=="OldViewProjection")
						|| (sp=="WorldInverseTranspose")
						|| (sp=="ViewInverse")
						|| (sp=="ViewPos")
						|| (sp=="RenderTargetDimensions")
						)
					{
						mGlobalParams.Add(desc.Semantic, handle);
					}
					else if (sp == "World")
						mWorld = handle;
					else if (sp == "OldWorld")
						mOldWorld = handle;
					
					else if (sp == "WorldView")
						mWorldView = handle;
					
					else if (sp == "WorldViewProjection")
						mWorldViewProjection = handle;
					
					else if (sp == "OldWorldViewProjection")
						mOldWorldViewProjection = handle;
					else if (
						(sp!="Shadowmap0")
						&&(sp!="Shadowmap1")
						&&(sp!=null))
					{
						// Shadowmap0 and Shadowmap1 stay out of this group because SetEffect sets
						// them by semantic from a shadow-light list; parameters without a semantic
						// are not tracked at all.
						mObjectParams.Add(desc.Semantic, handle);
					}
				}
			}

			// Counts technique 0 plus each later one FindNextValidTechnique returns; for example,
			// one valid technique after the first gives a count of 2.
			EffectHandle ehandle = mEffect.GetTechnique(0);
			int techcount = 1;
			while ((ehandle = mEffect.FindNextValidTechnique(ehandle)) != null)
				techcount++;
			mTechniquehandle = new EffectHandle[techcount];
			mTechnique = new string[techcount];
			int nowTech = 0;
			foreach (EffectHandle handle in mTechniquehandle)
			{
				// The handles are found as counted: the first technique, then each next valid one.
				mTechniquehandle[nowTech] = (nowTech == 0) ? mEffect.GetTechnique(0) : mEffect.FindNextValidTechnique(mTechniquehandle[nowTech - 1]);
				TechniqueDescription desc = mEffect.GetTechniqueDescription(mTechniquehandle[nowTech]);
				mTechnique[nowTech] = desc.Name;
				nowTech++;
			}

			// Makes the first technique current, by name.
			mEffect.Technique = mTechnique[0];
			

			
		}

		/// <summary>
		/// Writes each global parameter from RXCore's state at the time of this call, not of Load,
		/// and only for semantics Load placed in the global group.
		/// </summary>
		public void SetGlobalParam()
		{
			foreach (string key in mGlobalParams.Keys)
			{
				switch (key)
				{
					case "Projection":
						mEffect.SetValue(mGlobalParams[key], DXMath.ToDXMatrix(RXCore.Camera.Projection));
						break;
					case "View":
						mEffect.SetValue(mGlobalParams[key], DXMath.ToDXMatrix(RXCore.Camera.View));
						break;
					case "ViewProjection":
						mEffect.SetValue(mGlobalParams[key], DXMath.ToDXMatrix(RXCore.Camera.ViewProjection));
						break;
					case "OldViewProjection":
						mEffect.SetValue(mGlobalParams[key], DXMath.ToDXMatrix(RXCore.Camera.OldViewProjection));
						break;
					case "ViewInverse":
						mEffect.SetValue(mGlobalParams[key], DXMath.ToDXMatrix(RXCore.Camera.ViewInverse));
						break;
					case "ViewPos":
						mEffect.SetValue(mGlobalParams[key], DXMath.ToDXVector4(RXCore.Camera.ViewPos));
						break; 
					case "WorldInverseTranspose":
						{
							// From the world matrix set when this runs.
							RXMatrix m = RXCore.World.Clone();
							m.Invert();
							mEffect.SetValue(mGlobalParams[key], DXMath.ToDXMatrix(RXMatrix.TransposeMatrix(m)));
							break;
						}
					case "RenderTargetDimensions":
						{
							// Width and height of render target 0 go into x and y, with z and w 0;
							// for example, 1280 by 720 gives (1280, 720, 0, 0). The surface is
							// disposed after use.
							Surface s = RXCore.RXDevice.GetRenderTarget(0);
							mEffect.SetValue(mGlobalParams[key], new Microsoft.DirectX.Vector4(s.Description.Width, (float)s.Description.Height, 0, 0));
							s.Dispose();
							break;
						}
				}
				
			}
		}

		public void SetEffect(Dictionary<string, object> ParamList)
		{
			// A list shorter than the effect's object parameters logs each missing key and returns
			// before anything is set, world matrices included; for example, 3 object parameters
			// and 2 entries. With an equal or larger count, a missing key throws
			// KeyNotFoundException inside the try and is logged for that key only. Extra entries
			// are ignored.
			if (mObjectParams.Count > ParamList.Count)
			{
				foreach (string key in mObjectParams.Keys)
				{
					if (!ParamList.ContainsKey(key))
					{
						RXCore.Log.WriteLine("Param set Error! Missing Parameter:" + key);
					}
						
				}
				return;
			}
			foreach(string key in mObjectParams.Keys)
			{
			 try
			 {
				// The dispatch is on the exact runtime type, so subclasses and unlisted types are
				// skipped silently. Exceptions are logged with the parameter's name.
				Type t = ParamList[key].GetType();
				if (t == typeof(Microsoft.DirectX.Direct3D.CubeTexture))
				{
					Microsoft.DirectX.Direct3D.CubeTexture ct = (Microsoft.DirectX.Direct3D.CubeTexture)ParamList[key];
					mEffect.SetValue(mObjectParams[key], ct);
				}
				else if (t == typeof(Texture))
				{
					Texture texture = (Texture)ParamList[key];
					mEffect.SetValue(mObjectParams[key], texture);
				}
				else if (t == typeof(RXMatrix))
				{
					RXMatrix m = (RXMatrix)ParamList[key];
					mEffect.SetValue(mObjectParams[key], DXMath.ToDXMatrix(m));
				}
				else if (t == typeof(RXVector2))
				{
					RXVector2 v2 = (RXVector2)ParamList[key];
					mEffect.SetValue(mObjectParams[key], DXMath.ToDXVector4(v2));
				}
				else if (t == typeof(RXVector3))
				{
					RXVector3 v3 = (RXVector3)ParamList[key];
					mEffect.SetValue(mObjectParams[key], DXMath.ToDXVector4(v3));
				}
				else if (t == typeof(RXVector4))
				{
					RXVector4 v = (RXVector4)ParamList[key];
					mEffect.SetValue(mObjectParams[key], DXMath.ToDXVector4(v));
				}
				else if (t == typeof(RXMatrix[]))
				{
					RXMatrix[] m = (RXMatrix[])ParamList[key];
					Microsoft.DirectX.Vector4[] mlist = DXMath.ToDXMatrixArray(m);
					mEffect.SetValue(mObjectParams[key], mlist);
				}
				else if (t == typeof(List<RXShadowmapLight>))
				{
					// At most two shadow lights are used. Light 0 feeds Shadowmap0 and element 0
					// of ShadowMapLightArray, and light 1 feeds Shadowmap1 and element 1. These
					// parameters are looked up by semantic on each call, not taken from
					// mObjectParams.
					List<RXShadowmapLight> l = (List<RXShadowmapLight>)ParamList[key];

					for (int i = 0; i < l.Count; i++)
					{
						if (i > 1)
							break;
						RXShadowmapLight light = l[i];
						switch (i)
						{
							case 0:
								mEffect.SetValue(mEffect.GetParameterBySemantic(null, "Shadowmap0"), light.Shadowmap);
								break;
							case 1:
								mEffect.SetValue(mEffect.GetParameterBySemantic(null, "Shadowmap1"), light.Shadowmap);
								break;
						}
						{
							EffectHandle e = mEffect.GetParameterElement(mEffect.GetParameterBySemantic(null, "ShadowMapLightArray"), i);
							EffectHandle Pos = mEffect.GetParameter(e, "Pos");
							EffectHandle DiffCol = mEffect.GetParameter(e, "DiffCol");
							EffectHandle Diffuse = mEffect.GetParameter(e, "Diffuse");
							EffectHandle Ambient = mEffect.GetParameter(e, "Ambient");
							EffectHandle Radius = mEffect.GetParameter(e, "Radius");
							mEffect.SetValue(Pos, DXMath.ToDXVector4(l[i].Position));
							// Color channels are divided by 255, so 255 maps to 1.0. Alpha is always 0.
							mEffect.SetValue(DiffCol, new Vector4(l[i].Color.R/255.0f, l[i].Color.G/255.0f, l[i].Color.B/255.0f, 0));
							mEffect.SetValue(Diffuse, l[i].Diffuse);
							mEffect.SetValue(Ambient, l[i].Ambient);
							mEffect.SetValue(Radius, l[i].Radius);
						}
					}
				}
				else if (t == typeof(List<RXLight>))
				{
					// Up to four lights, indices 0 to 3, go into elements of the array parameter
					// under this key, each a struct with Pos, DiffCol, Diffuse, Ambient and
					// Radius; a fifth light and any after it are dropped.
					List<RXLight> l = (List<RXLight>)ParamList[key];

					for(int i=0;i<l.Count;i++)
					{
						if (i > 3)
							break;
						EffectHandle e = mEffect.GetParameterElement(mObjectParams[key], i);
						EffectHandle Pos = mEffect.GetParameter(e, "Pos");
						EffectHandle DiffCol = mEffect.GetParameter(e, "DiffCol");
						EffectHandle Diffuse = mEffect.GetParameter(e, "Diffuse");
						EffectHandle Ambient = mEffect.GetParameter(e, "Ambient");
						EffectHandle Radius = mEffect.GetParameter(e, "Radius");
						mEffect.SetValue(Pos, DXMath.ToDXVector4(l[i].Position));
						// Same scaling as the shadow lights: a red channel of 128 gives 128/255,
						// about 0.502.
						mEffect.SetValue(DiffCol, new Vector4(l[i].Color.R / 255.0f, l[i].Color.G / 255.0f, l[i].Color.B / 255.0f, 0));
						mEffect.SetValue(Diffuse, l[i].Diffuse);
						mEffect.SetValue(Ambient, l[i].Ambient);
						mEffect.SetValue(Radius, l[i].Radius);
					}
				}
				else if(t==typeof(int))
				{
					int i = (int)ParamList[key];
					mEffect.SetValue(mObjectParams[key], i);
				}
				else if (t == typeof(float))
				{
					float f = (float)ParamList[key];
					mEffect.SetValue(mObjectParams[key], f);
				}
			 }
			 catch( Exception ex)
			 {
				 RXCore.Log.WriteLine("Param set Error!" + ex.Message + key);
			 }
			}
			//------------------system param below---------------

			if(mWorld!=null)
				mEffect.SetValue(mWorld, DXMath.ToDXMatrix(RXCore.World));
			if(mOldWorld!=null)
				mEffect.SetValue(mOldWorld, DXMath.ToDXMatrix(RXCore.OldWorld));
			// Each derived matrix multiplies the world matrix first, then the camera matrix, so
			// WorldViewProjection here is World * ViewProjection.
			if(mWorldView!=null)
				mEffect.SetValue(mWorldView, DXMath.ToDXMatrix(RXCore.World * RXCore.Camera.View));
			if(mWorldViewProjection!=null)
				mEffect.SetValue(mWorldViewProjection, DXMath.ToDXMatrix(RXCore.World * RXCore.Camera.ViewProjection));
			if(mOldWorldViewProjection!=null)
				mEffect.SetValue(mOldWorldViewProjection, DXMath.ToDXMatrix(RXCore.OldWorld * RXCore.Camera.OldViewProjection));
		}

		/// <summary>
		/// Sets only the world-derived matrices, for effects drawn without per-object values; it is
		/// the same block that ends SetEffect(ParamList).
		/// </summary>
		public void SetEffect()
		{
			if(mWorld!=null)
				mEffect.SetValue(mWorld, DXMath.ToDXMatrix(RXCore.World));
			if(mOldWorld!=null)
				mEffect.SetValue(mOldWorld, DXMath.ToDXMatrix(RXCore.OldWorld));
			if(mWorldView!=null)
				mEffect.SetValue(mWorldView, DXMath.ToDXMatrix(RXCore.World * RXCore.Camera.View));
			if(mWorldViewProjection!=null)
				mEffect.SetValue(mWorldViewProjection, DXMath.ToDXMatrix(RXCore.World * RXCore.Camera.ViewProjection));
			if(mOldWorldViewProjection!=null)
				mEffect.SetValue(mOldWorldViewProjection, DXMath.ToDXMatrix(RXCore.OldWorld * RXCore.Camera.OldViewProjection));
		}

		public void SetParam(string param, object value)
		{
			
			
			// World-family names take the value as RXMatrix and write straight to their handles;
			// these casts are outside the try, so a value of another type throws to the caller. A
			// later SetEffect call rewrites these handles from RXCore, so an override made here
			// must come after it.
			if(param=="WorldViewProjection")
			{
                RXMatrix m = (RXMatrix)value;
				mEffect.SetValue(mWorldViewProjection, DXMath.ToDXMatrix(m));

				return ;
			}
			if(param=="OldWorldViewProjection")
			{
                RXMatrix m = (RXMatrix)value;
				mEffect.SetValue(mOldWorldViewProjection, DXMath.ToDXMatrix(m));
				
				return ;
			}
			else if(param=="World")
			{
				RXMatrix m=(RXMatrix)value;
				mEffect.SetValue(mWorld, DXMath.ToDXMatrix(m));

				return ;
			}
			else if(param=="OldWorld")
			{
				RXMatrix m=(RXMatrix)value;
				mEffect.SetValue(mOldWorld, DXMath.ToDXMatrix(m));
				
				return;
			}
				
			

				try
				{

				Type t = value.GetType();
				// Any other name is dispatched on the value's exact runtime type into
				// mObjectParams. Unlike SetEffect, RXColor and bool are accepted here, while light
				// lists and matrix arrays are not. An unknown name or a null value fails inside
				// the try and is only logged.
				if (t == typeof(Microsoft.DirectX.Direct3D.CubeTexture))
				{
					Microsoft.DirectX.Direct3D.CubeTexture ct = (Microsoft.DirectX.Direct3D.CubeTexture)value;
					mEffect.SetValue(mObjectParams[param], ct);
				}
				else if (t == typeof(Texture))
				{
					Texture texture = (Texture)value;

					mEffect.SetValue(mObjectParams[param], texture);
				}

				//Get Type is RXMatrix
				else if (t == typeof(RXMatrix))
				{
					RXMatrix m = (RXMatrix)value;
					mEffect.SetValue(mObjectParams[param], DXMath.ToDXMatrix(m));
				}
				//Get Type is RXVector2
				else if (t == typeof(RXVector2))
				{
					RXVector2 v2 = (RXVector2)value;
					mEffect.SetValue(mObjectParams[param], DXMath.ToDXVector4(v2));
				}
				//Get Type is RXVector3
				else if (t == typeof(RXVector3))
				{
					RXVector3 v3 = (RXVector3)value;
					mEffect.SetValue(mObjectParams[param], DXMath.ToDXVector4(v3));
				}
				//Get Type is RXVector4
				else if (t == typeof(RXVector4))
				{
					RXVector4 v = (RXVector4)value;
					mEffect.SetValue(mObjectParams[param], DXMath.ToDXVector4(v));
				}
				else if (t == typeof(RXColor))
				{
					RXColor c = (RXColor)value;
					mEffect.SetValue(mObjectParams[param], DXMath.ToDXVector4(c));
				}
				else if (t == typeof(bool))
				{
					bool b = (bool)value;
					mEffect.SetValue(mObjectParams[param], b);
				}
				else if (t == typeof(int))
				{
					int i = (int)value;
					mEffect.SetValue(mObjectParams[param], i);
				}
				else if (t == typeof(float))
				{
					float f = (float)value;
					mEffect.SetValue(mObjectParams[param], f);
				}
				
				

				}
				catch(Exception e)
				{
					RXCore.Log.WriteLine("Param set Error!"+e.Message + param);
				}
			
		}

		/// <summary>
		/// The argument is not used; flags 0 go to Effect.Begin, which returns the pass count.
		/// While locked it returns 0, so a caller's pass loop runs no times.
		/// </summary>
		public int Begin(int i)
		{
			if (mLock)
			{
				return 0;
			}
			else
			{
				return mEffect.Begin(0);
			}
		}

		public void End(){
			if (mLock)
			{
				return;
			}
			else
			{
				mEffect.End();
			}
		}

		public void BeginPass(int i)
		{
			if (mLock)
			{
				return;
			}
			else
			{
				mEffect.BeginPass(i);
			}
		}

		public void EndPass()
		{
			if (mLock)
			{
				return;
			}
			else
			{
				mEffect.EndPass();
			}
		}

		/// <summary>
		/// Static, so it silences Begin, End, BeginPass and EndPass on every instance at once;
		/// changing it between a Begin and its End leaves the effect's calls unpaired.
		/// </summary>
		public static void Lock()
		{
			mLock = true;
		}

		public static void Unlock()
		{
			mLock = false;
		}

		/// <summary>
		/// Releases the Direct3D effect created in Load.
		/// </summary>
		public void Dispose()
		{
			mEffect.Dispose();
		}

		static bool mLock;
	}
}
