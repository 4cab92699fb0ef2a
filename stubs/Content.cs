// Stand-in for the XNA Framework (Microsoft.Xna.Framework.Content): there is no content pipeline
// here, so an effect is read from its source file, the asset name with ".fx".
using System;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        public ContentManager(IServiceProvider serviceProvider)
        {
        }

        public T Load<T>(string assetName)
        {
            return (T)(object)new Effect(File.ReadAllText(assetName + ".fx"));
        }
    }
}
