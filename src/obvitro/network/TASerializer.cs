/*
 * Fills an object's public instance fields from a JSONObject whose keys match the field names,
 * converting between numbers, text, booleans and enums, and building arrays, List<T> and nested
 * objects. Decode walks the fields and passes each value to Value, which returns the converted
 * value, or null to leave the field as it was. Value calls Decode again for each nested object it
 * creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace obvitro.network
{
	/// <summary>
	/// JSONの値を同じ名前のpublicフィールドへ詰める（数値⇔文字列は変換、配列・List・入れ子のクラスも対応）
	/// </summary>
	public static class TASerializer
	{
		public static void Decode(object p_Target, JSONObject p_Json)
		{
			if (p_Target == null || p_Json == null || !p_Json.IsObject) {
				return;
			}
			foreach (FieldInfo field in p_Target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				if (!p_Json.HasField(field.Name)) {
					continue;
				}
				JSONObject a_Json = p_Json[field.Name];
				object a_Current = field.GetValue(p_Target);
				// 既にあるインスタンスはそのまま中身を詰める
				if (a_Current != null && a_Json.IsObject && !field.FieldType.IsValueType && field.FieldType != typeof(string)) {
					Decode(a_Current, a_Json);
					continue;
				}
				object a_Value = Value(field.FieldType, a_Json);
				if (a_Value != null) {
					field.SetValue(p_Target, a_Value);
				}
			}
		}

		// 変換できない値はnull（フィールドはそのまま）
		static object Value(Type p_Type, JSONObject p_Json)
		{
			bool a_bReal = p_Type == typeof(float) || p_Type == typeof(double);
			if (p_Json.IsObject) {
				if (p_Type.IsPrimitive || p_Type.IsEnum || p_Type == typeof(string)) {
					return null;
				}
				object a_Obj = Activator.CreateInstance(p_Type, true);
				Decode(a_Obj, p_Json);
				return a_Obj;
			}
			if (p_Json.IsArray) {
				Type a_Elem = p_Type.IsArray ? p_Type.GetElementType() : p_Type.IsGenericType ? p_Type.GetGenericArguments()[0] : null;
				if (a_Elem == null) {
					return null;
				}
				IList a_List = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(a_Elem));
				foreach (JSONObject a_Item in p_Json.list) {
					// An element that can't be converted becomes 0 or false for value types and
					// null otherwise, so the result keeps the JSON array's length.
					a_List.Add(Value(a_Elem, a_Item) ?? (a_Elem.IsValueType ? Activator.CreateInstance(a_Elem) : null));
				}
				if (!p_Type.IsArray) {
					return a_List;
				}
				Array a_Array = Array.CreateInstance(a_Elem, a_List.Count);
				a_List.CopyTo(a_Array, 0);
				return a_Array;
			}

			string a_Text;
			if (p_Json.IsString) {
				a_Text = p_Json.str;
			} else if (p_Json.IsNumber && a_bReal) {
				a_Text = p_Json.f.ToString("R", CultureInfo.InvariantCulture);
			} else if (p_Json.IsNumber && p_Type != typeof(string)) {
				a_Text = p_Json.L.ToString(CultureInfo.InvariantCulture);
			} else {
				a_Text = p_Json.ToString();
				if (!p_Json.IsNumber && a_Text == "null") {
					return null;
				}
			}
			if (p_Type == typeof(string)) {
				return a_Text;
			}

			double a_Num;
			bool a_bNum = double.TryParse(a_Text, NumberStyles.Float, CultureInfo.InvariantCulture, out a_Num);
			// The texts true and false count as 1 and 0, so they can also fill number and enum
			// fields.
			if (a_Text == "true" || a_Text == "false") {
				a_Num = a_Text == "true" ? 1 : 0;
				a_bNum = true;
			}
			if (p_Type.IsEnum) {
				object a_Enum;
				return a_bNum ? Enum.ToObject(p_Type, (long)a_Num) : Enum.TryParse(p_Type, a_Text, out a_Enum) ? a_Enum : null;
			}
			if (!a_bNum || !p_Type.IsPrimitive) {
				return null;
			}
			if (p_Type == typeof(bool)) {
				return a_Num != 0;
			}
			if (a_bReal) {
				return Convert.ChangeType(a_Num, p_Type, CultureInfo.InvariantCulture);
			}
			long a_Long;
			// Integer text is parsed straight into a long, while text such as 2.7 goes through the
			// double and is cut to 2. ChangeType throws when the number doesn't fit the field, for
			// example 300 into a byte.
			return Convert.ChangeType(long.TryParse(a_Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out a_Long) ? a_Long : (long)a_Num, p_Type, CultureInfo.InvariantCulture);
		}
	}
}
