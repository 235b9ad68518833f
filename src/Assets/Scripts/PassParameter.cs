/*
 * Keeps game settings in PlayerPrefs through static properties, so each read and write goes
 * straight to storage under a fixed key. The two list properties store their items as one string
 * joined with a full-width comma and split it back on read. The head list saves sprite names and
 * reloads the sprites from resources. SetAttribute assigns a property by name through reflection,
 * parsing a string value to the requested type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PassParameter : MonoBehaviour
{    
    public static string playMode {
        get{
            return PlayerPrefs.GetString("playMode");
        }
        set{
            PlayerPrefs.SetString("playMode",value);
        }
    }    
    public static int playerSkin {
        get{
            return PlayerPrefs.GetInt("playerSkin");
        }
        set{
            PlayerPrefs.SetInt("playerSkin",value);
        }
    }
    public static string playerNickName {
        get{
            return PlayerPrefs.GetString("playerNickName");
        }
        set{
            PlayerPrefs.SetString("playerNickName",value);
        }
    }
    public static string playerId {
        get{
            return PlayerPrefs.GetString("playerId");
        }
        set{
            PlayerPrefs.SetString("playerId",value);
        }
    }
    /// <summary>
    /// Splits on the same full-width comma the setter joins with, so an item that contains that
    /// character comes back as two items.
    /// </summary>
    public static List<string> nameList{
        get{
            string names =PlayerPrefs.GetString("names");
            return new List<string>( names.Split('，'));
        }
        set{
            PlayerPrefs.SetString("names",String.Join("，",value.ToArray()));
        }
    }
    /// <summary>
    /// Only each sprite's name is stored. The getter reloads it from the wx_head resources folder,
    /// and Resources.Load yields null for a name with no matching sprite.
    /// </summary>
    public static List<Sprite> headList{
        get{
            string heads =PlayerPrefs.GetString("heads");
            List<string> headNames =new List<string>( heads.Split('，'));
            List<Sprite> list = new List<Sprite>();
        foreach(string name in headNames){
            list.Add(Resources.Load<Sprite>("wx_head/"+name));
        }
            return list;
        }
        set{
            List<string> headNames = new List<string>();
        foreach(Sprite sprite in value){
            headNames.Add(sprite.name);
        }
            PlayerPrefs.SetString("heads",String.Join("，",headNames.ToArray()));
        }
    }
    /// <summary>
    /// Does nothing when ClassName is set and differs from this type's name, or when no property
    /// matches. flags needs at least one entry, since entry 0 seeds the OR. The properties here are
    /// static, so reflection ignores the this target. int.Parse and float.Parse throw on text that
    /// is not a number.
    /// </summary>
    void SetAttribute(SetAttributeAction s)
    {
        Type type = this.GetType();
        if (!s.ClassName.Equals(string.Empty) && !type.Name.Equals(s.ClassName))
        {
            return;
        }         
        BindingFlags flags = s.flags[0];
        for (int i = 1; i < s.flags.Length; i++)
        {
            flags |= s.flags[i];
        }
        PropertyInfo propertyInfo = type.GetProperty(s.Attributename, flags);
        if (propertyInfo == null)
        {
            return;
        }
        switch (s.type)
        {
            case SetAttributeAction.SetType.STRING:
                propertyInfo.SetValue(this, s.value, null);
                break;
 
            case SetAttributeAction.SetType.INT:
                propertyInfo.SetValue(this, int.Parse(s.value), null);
                break;
 
            case SetAttributeAction.SetType.FLOAT:
                propertyInfo.SetValue(this, float.Parse(s.value), null);
                break;
 
            default:
                break;
        }
    }
}
