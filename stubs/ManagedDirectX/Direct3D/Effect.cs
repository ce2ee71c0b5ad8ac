// Stands in for Managed DirectX's effect framework (Effect, EffectHandle and their descriptions,
// namespace Microsoft.DirectX.Direct3D). It compiles no shader: it reads the .fx file's text for
// its top-level parameters declared "type Name : Semantic" and its techniques with their pass
// counts, and keeps every value set so it can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// Names a parameter or technique by its path: "Name", "Name[2]", "Name[2].Member". A string
    /// converts to a handle of that path.
    /// </summary>
    public class EffectHandle
    {
        private string mPath;

        public EffectHandle(string path)
        {
            mPath = path;
        }

        public string Path
        {
            get { return mPath; }
        }

        public static implicit operator EffectHandle(string name)
        {
            return name == null ? null : new EffectHandle(name);
        }
    }

    public class Include
    {
    }

    public class EffectPool
    {
    }

    public struct EffectDescription
    {
        public int Parameters;
    }

    public struct ParameterDescription
    {
        public string Name;
        public string Semantic;
    }

    public struct TechniqueDescription
    {
        public string Name;
    }

    public class Effect
    {
        private List<EffectHandle> mParameters = new List<EffectHandle>();
        private List<string> mSemantics = new List<string>();
        private List<EffectHandle> mTechniques = new List<EffectHandle>();
        private List<int> mPasses = new List<int>();
        private Dictionary<string, object> mValues = new Dictionary<string, object>();
        private EffectHandle mTechnique;

        private Effect(string text)
        {
            // Comments and preprocessor lines carry no declarations.
            text = Regex.Replace(text, @"/\*.*?\*/|//[^\n]*|^[ \t]*#[^\n]*", " ", RegexOptions.Singleline | RegexOptions.Multiline);
            // Splits the text into top-level declarations: the head is the text at brace depth 0
            // outside annotations (< >), the body what is inside the braces. A declaration ends
            // at a ';' at depth 0, or at its closing brace unless it is an initialiser (its head
            // holds '=', as for sampler_state), which goes on to its ';'.
            StringBuilder head = new StringBuilder();
            StringBuilder body = new StringBuilder();
            int depth = 0;
            int angle = 0;
            foreach (char c in text)
            {
                if (c == '{')
                {
                    depth++;
                }
                else if (c == '}' && depth > 0)
                {
                    depth--;
                    if (depth == 0 && head.ToString().IndexOf('=') < 0)
                    {
                        Declare(head.ToString(), body.ToString());
                        head.Length = 0;
                        body.Length = 0;
                        continue;
                    }
                }
                if (depth > 0 || c == '}')
                {
                    body.Append(c);
                }
                else if (c == '<')
                {
                    angle++;
                }
                else if (c == '>' && angle > 0)
                {
                    angle--;
                }
                else if (angle == 0 && c == ';')
                {
                    Declare(head.ToString(), body.ToString());
                    head.Length = 0;
                    body.Length = 0;
                }
                else if (angle == 0)
                {
                    head.Append(c);
                }
            }
            if (mTechniques.Count > 0)
            {
                mTechnique = mTechniques[0];
            }
        }

        /// <summary>
        /// Keeps a technique (with the number of its pass blocks) or a parameter that has a
        /// semantic; functions, structs and declarations without a semantic are passed over.
        /// </summary>
        private void Declare(string head, string body)
        {
            head = head.Trim();
            Match technique = Regex.Match(head, @"^technique\w*(\s+(\w+))?\s*$");
            if (technique.Success)
            {
                mTechniques.Add(new EffectHandle(technique.Groups[2].Value));
                mPasses.Add(Regex.Matches(body, @"\bpass\b").Count);
                return;
            }
            if (head.IndexOf('(') >= 0 || head.StartsWith("struct"))
            {
                return;
            }
            if (head.IndexOf('=') >= 0)
            {
                head = head.Substring(0, head.IndexOf('='));
            }
            Match parameter = Regex.Match(head, @"(\w+)\s*(\[[^\]]*\])?\s*:\s*(\w+)\s*$");
            if (parameter.Success)
            {
                mParameters.Add(new EffectHandle(parameter.Groups[1].Value));
                mSemantics.Add(parameter.Groups[3].Value);
            }
        }

        public static Effect FromFile(Device device, string sourceDataFile, Include includeFile, string skipConstants, ShaderFlags flags, EffectPool pool, out string compilationErrors)
        {
            compilationErrors = "";
            return FromFile(device, sourceDataFile, includeFile, skipConstants, flags, pool);
        }

        public static Effect FromFile(Device device, string sourceDataFile, Include includeFile, string skipConstants, ShaderFlags flags, EffectPool pool)
        {
            if (!File.Exists(sourceDataFile))
            {
                throw new FileNotFoundException("Effect file not found: " + sourceDataFile, sourceDataFile);
            }
            return new Effect(File.ReadAllText(sourceDataFile));
        }

        public EffectDescription Description
        {
            get
            {
                EffectDescription description = new EffectDescription();
                description.Parameters = mParameters.Count;
                return description;
            }
        }

        public EffectHandle Technique
        {
            get { return mTechnique; }
            set { mTechnique = value; }
        }

        private int IndexOf(List<EffectHandle> handles, EffectHandle handle)
        {
            for (int i = 0; handle != null && i < handles.Count; i++)
            {
                if (handles[i].Path == handle.Path)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The index-th top-level parameter (parent null), or null past the last.
        /// </summary>
        public EffectHandle GetParameter(EffectHandle parameter, int index)
        {
            return index >= 0 && index < mParameters.Count ? mParameters[index] : null;
        }

        /// <summary>
        /// A top-level parameter by name (parent null, or null when there is none), or the member
        /// of a struct parameter or element.
        /// </summary>
        public EffectHandle GetParameter(EffectHandle parameter, string name)
        {
            if (parameter != null)
            {
                return new EffectHandle(parameter.Path + "." + name);
            }
            int index = IndexOf(mParameters, name);
            return index < 0 ? null : mParameters[index];
        }

        public EffectHandle GetParameterBySemantic(EffectHandle parameter, string semantic)
        {
            int index = mSemantics.IndexOf(semantic);
            return index < 0 ? null : mParameters[index];
        }

        /// <summary>
        /// An element of an array parameter; null for a null parameter.
        /// </summary>
        public EffectHandle GetParameterElement(EffectHandle parameter, int elementIndex)
        {
            return parameter == null ? null : new EffectHandle(parameter.Path + "[" + elementIndex + "]");
        }

        public ParameterDescription GetParameterDescription(EffectHandle parameter)
        {
            ParameterDescription description = new ParameterDescription();
            description.Name = parameter.Path;
            int index = IndexOf(mParameters, parameter);
            if (index >= 0)
            {
                description.Semantic = mSemantics[index];
            }
            return description;
        }

        public EffectHandle GetTechnique(int index)
        {
            return index >= 0 && index < mTechniques.Count ? mTechniques[index] : null;
        }

        /// <summary>
        /// The technique after the given one (the first for null), or null after the last.
        /// </summary>
        public EffectHandle FindNextValidTechnique(EffectHandle technique)
        {
            return GetTechnique(technique == null ? 0 : IndexOf(mTechniques, technique) + 1);
        }

        /// <summary>
        /// The description of the given technique; null stands for the first.
        /// </summary>
        public TechniqueDescription GetTechniqueDescription(EffectHandle technique)
        {
            TechniqueDescription description = new TechniqueDescription();
            int index = technique == null ? 0 : IndexOf(mTechniques, technique);
            if (index >= 0 && index < mTechniques.Count)
            {
                description.Name = mTechniques[index].Path;
            }
            return description;
        }

        private void Keep(EffectHandle parameter, object value)
        {
            if (parameter == null)
            {
                throw new DirectXException("Invalid call: SetValue on a null parameter handle.");
            }
            mValues[parameter.Path] = value;
        }

        public void SetValue(EffectHandle parameter, Matrix value)
        {
            Keep(parameter, value);
        }

        public void SetValue(EffectHandle parameter, Vector4 value)
        {
            Keep(parameter, value);
        }

        public void SetValue(EffectHandle parameter, Vector4[] value)
        {
            Keep(parameter, value);
        }

        public void SetValue(EffectHandle parameter, BaseTexture value)
        {
            Keep(parameter, value);
        }

        public void SetValue(EffectHandle parameter, int value)
        {
            Keep(parameter, value);
        }

        public void SetValue(EffectHandle parameter, float value)
        {
            Keep(parameter, value);
        }

        public void SetValue(EffectHandle parameter, bool value)
        {
            Keep(parameter, value);
        }

        /// <summary>
        /// The value last set under the handle's path (e.g. "Lights[0].Pos"), or null.
        /// </summary>
        public object GetValue(EffectHandle parameter)
        {
            object value;
            mValues.TryGetValue(parameter.Path, out value);
            return value;
        }

        /// <summary>
        /// Returns the number of passes of the current technique.
        /// </summary>
        public int Begin(int flags)
        {
            int index = IndexOf(mTechniques, mTechnique);
            return index < 0 ? 0 : mPasses[index];
        }

        public void End()
        {
        }

        public void BeginPass(int pass)
        {
        }

        public void EndPass()
        {
        }

        public void Dispose()
        {
        }
    }
}
