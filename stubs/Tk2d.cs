// Stand-in for 2D Toolkit (a sprite renderer). Nothing is drawn: a collection gives every sprite name
// it is asked for an id and a blank placeholder definition; an animation clip has one frame showing
// the sprite of the clip's name.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteCollectionData
{
    public List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();

    public int GetSpriteIdByName(string name)
    {
        int id = spriteDefinitions.FindIndex(d => d.name == name);
        if (id < 0)
        {
            spriteDefinitions.Add(new tk2dSpriteDefinition { name = name });
            id = spriteDefinitions.Count - 1;
        }
        return id;
    }
}

public class tk2dSprite : MonoBehaviour
{
    public tk2dSpriteCollectionData collection = new tk2dSpriteCollectionData();
    public int spriteId = -1;
    public Color mColor = Color.white;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public int GetSpriteIdByName(string name)
    {
        return collection.GetSpriteIdByName(name);
    }

    public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        spriteId = newSpriteId;
    }

    /// <summary>The shown sprite; a blank one with no name before any is chosen.</summary>
    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        bool shown = spriteId >= 0 && spriteId < collection.spriteDefinitions.Count;
        return shown ? collection.spriteDefinitions[spriteId] : new tk2dSpriteDefinition { name = string.Empty };
    }
}

public class tk2dSpriteAnimationFrame
{
    public int spriteId;
}

public class tk2dSpriteAnimationClip
{
    public string name;
    public tk2dSpriteAnimationFrame[] frames;
}

public class tk2dSpriteAnimation
{
    public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();
}

public class tk2dAnimatedSprite : tk2dSprite
{
    public tk2dSpriteAnimation anim = new tk2dSpriteAnimation();
    public int clipId;

    public int GetClipIdByName(string name)
    {
        int id = anim.clips.FindIndex(c => c.name == name);
        if (id < 0)
        {
            tk2dSpriteAnimationFrame frame = new tk2dSpriteAnimationFrame { spriteId = GetSpriteIdByName(name) };
            anim.clips.Add(new tk2dSpriteAnimationClip { name = name, frames = new[] { frame } });
            id = anim.clips.Count - 1;
        }
        return id;
    }
}
