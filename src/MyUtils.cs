/*
 * Turns lists, arrays, dictionaries and vectors into separator-joined save strings and back by
 * splitting on the same separators, so each Load call needs the separators and converters its
 * matching Save call used. Array and dictionary helpers build on the list ones and SplitString. It
 * also declares shared delegate types, draws random id strings, and hands out palette colors in
 * turn through one static index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MyUtils {

    public delegate void DelVoid();
    public delegate void DelVoid_Bool(bool value);
    public delegate void DelVoid_Building(Building building);
    public delegate void DelVoid_GoodsType(GoodsType goodsType);
    public delegate void DelVoid_Pos(Pathfinding.Pos pos);
    public delegate void DelVoid_String(string value);
    public delegate string ConvertTo_String<T>(T item);
    public delegate T ConvertTo_T<T>(string save);

    private const string idChars = "abcdefghijklmnopqrstuvwxyz0123456789";

    private static Color[] sequencialColors = new Color[] {
        new Color(1f, .35f, .35f),
        new Color(.35f, .6f, 1f),
        new Color(.4f, .9f, .4f),
        new Color(1f, .85f, .3f),
        new Color(.8f, .45f, 1f),
        new Color(.3f, .9f, .9f),
        new Color(1f, .6f, .25f),
        new Color(1f, .5f, .8f),
    };
    private static int sequencialColorIndex;


    /// <summary>
    /// StringSplitOptions.None keeps empty fields, so a blank field such as a missing fertility
    /// letter still holds its place and later indexes stay fixed.
    /// </summary>
    public static string[] SplitString(string save, string separator) {
        return save.Split(new[] { separator }, StringSplitOptions.None);
    }

    // A null list (a Normal route's goodsListTotal) saves as an empty one.
    public static string Save_List<T>(List<T> list, ConvertTo_String<T> save, string separator) {
        List<string> saveList = new List<string>();
        if (list != null) foreach (T item in list) saveList.Add(save(item));
        return string.Join(separator, saveList.ToArray());
    }

    // An empty save is an empty list, not a list holding one empty item.
    public static List<T> Load_List<T>(string save, ConvertTo_T<T> load, string separator) {
        List<T> list = new List<T>();
        if (save == string.Empty) return list;
        foreach (string str in SplitString(save, separator)) list.Add(load(str));
        return list;
    }

    public static string Save_Array<T>(T[] array, ConvertTo_String<T> save, string separator) {
        // The array is copied into a new list, so a null array throws here rather than saving as
        // empty.
        return Save_List(new List<T>(array), save, separator);
    }

    public static T[] Load_Array<T>(string save, ConvertTo_T<T> load, string separator) {
        return Load_List(save, load, separator).ToArray();
    }

    // Each entry is "key" + separator1 + "value"; entries are joined with separator2.
    public static string Save_Dictionary<TKey, TValue>(Dictionary<TKey, TValue> dic, ConvertTo_String<TKey> saveKey, ConvertTo_String<TValue> saveValue, string separator1, string separator2) {
        List<string> saveList = new List<string>();
        // No key or value may contain either separator, since Load_Dictionary splits on both.
        foreach (KeyValuePair<TKey, TValue> pair in dic) saveList.Add(saveKey(pair.Key) + separator1 + saveValue(pair.Value));
        return string.Join(separator2, saveList.ToArray());
    }

    public static Dictionary<TKey, TValue> Load_Dictionary<TKey, TValue>(string save, ConvertTo_T<TKey> loadKey, ConvertTo_T<TValue> loadValue, string separator1, string separator2) {
        Dictionary<TKey, TValue> dic = new Dictionary<TKey, TValue>();
        if (save == string.Empty) return dic;
        foreach (string str in SplitString(save, separator2)) {
            string[] pair = SplitString(str, separator1);
            // A repeated key keeps its last value instead of throwing, and pieces past the second
            // are ignored.
            dic[loadKey(pair[0])] = loadValue(pair[1]);
        }
        return dic;
    }

    /// <summary>
    /// Gives -1 for an item not in the list.
    /// </summary>
    public static int Save_Index<T>(List<T> list, T item) {
        return list.IndexOf(item);
    }

    public static string Save_Vector3(Vector3 v) {
        // (1.5, 2, 0) is saved as "1.5,2,0", and Load_Vector3 reads the three parts back in the
        // same order.
        return v.x + "," + v.y + "," + v.z;
    }

    public static Vector3 Load_Vector3(string save) {
        string[] arr = SplitString(save, ",");
        return new Vector3(float.Parse(arr[0]), float.Parse(arr[1]), float.Parse(arr[2]));
    }

    public static void StringArrPush(ref string[] array, string value) {
        // Each push allocates a new array one longer and copies the old items into it.
        Array.Resize(ref array, array.Length + 1);
        array[array.Length - 1] = value;
    }

    // Older saves have fewer fields: pads the array with value until index exists.
    public static void StringArrPushIfIndex(int index, ref string[] array, string value) {
        while (array.Length <= index) StringArrPush(ref array, value);
    }

    public static void StringArrPushIfIndex(int index, ref string[] array) {
        StringArrPushIfIndex(index, ref array, string.Empty);
    }

    public static T GetEnumFromString<T>(string value) {
        // Enum.Parse matches the name case-sensitively and throws for a name the enum lacks.
        return (T)Enum.Parse(typeof(T), value);
    }

    public static string GetIdString() {
        // Five characters drawn from 36 give 60,466,176 possible ids.
        return GetIdStringLong(5);
    }

    public static string GetIdStringLong() {
        return GetIdStringLong(8);
    }

    public static string GetIdStringLong(int length) {
        string id = string.Empty;
        // The int overload of Range excludes its upper bound, so any index from 0 to 35 can be
        // drawn.
        for (int i = 0; i < length; i++) id += idChars[UnityEngine.Random.Range(0, idChars.Length)];
        return id;
    }

    public static void ResetSequencialColors() {
        sequencialColorIndex = 0;
    }

    public static Color GetSequencialColor() {
        // The index wraps by modulo, so the ninth call after a reset returns the first color
        // again.
        Color color = sequencialColors[sequencialColorIndex % sequencialColors.Length];
        sequencialColorIndex++;
        return color;
    }
}
