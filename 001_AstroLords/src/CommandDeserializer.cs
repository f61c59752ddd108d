/*
 * Fills objects by reflection from CommandData. Each instance field, public or not, that carries a
 * CommandDeserializable attribute is read from the key given by the attribute or, failing that, by
 * the field name. Primitive, string, enum and Vector2 fields are read directly, and other field
 * types are built recursively from nested CommandData. A field whose key is absent keeps its
 * current value.
 */
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

using Astrolords.Datatypes;
using Assets.Scripts.Base.Logic;

public static class CommandDeserializer
{
	/// <summary>
	/// The new() constraint guarantees that Activator can build T, and the boxed result is cast
	/// back to T.
	/// </summary>
	public static T Deserialize<T>( CommandData data ) where T : new() {
		var dataType = typeof( T );
		return ( T ) Deserialize( dataType, data );
	}

	private static System.Object Deserialize( Type type, CommandData data ) {
		var obj = Activator.CreateInstance( type );

		foreach ( var field in type.GetFields( BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public ) ) {
			ProcessField( obj, field, data );
		}

		return obj;
	}

	/// <summary>
	/// Works on an existing object instead of creating one, overwriting only the attributed fields
	/// whose keys are present in data.
	/// </summary>
	public static void Deserialize( System.Object obj, CommandData data ) {
		var dataType = obj.GetType();

		foreach ( var field in dataType.GetFields( BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public ) ) {
			ProcessField( obj, field, data );
		}
	}

	private static void ProcessField( System.Object obj, FieldInfo field, CommandData data ) {
		if( data == null) throw new ArgumentNullException("data");
		if( obj == null ) throw new ArgumentNullException("obj");
			if( field == null ) throw new ArgumentNullException("field");

		// Fields without the attribute yield null and are skipped.
		var serializeName = CommandSerializableName( field );
		if( serializeName == null ) return;

		if( !data.ContainsKey( serializeName ) ) return;

		CommandData cdata = null;

		if( field.FieldType == typeof( int ) ) {
			field.SetValue( obj, data.GetInt( serializeName ) );
		}
		else if( field.FieldType == typeof( long ) ) {
			field.SetValue( obj, data.GetLong( serializeName ) );
		}
		else if( field.FieldType == typeof( float ) ) {
			field.SetValue( obj, data.GetFloat( serializeName ) );
		}
		else if( field.FieldType == typeof( double ) ) {
			field.SetValue( obj, data.GetFloat( serializeName ) );
		}

        
		else if( field.FieldType == typeof( bool ) ) {
			field.SetValue( obj, data.GetBool( serializeName ) );
		}
		else if( field.FieldType == typeof( string ) ) {
			field.SetValue( obj, data.GetString( serializeName ) );
		}
		else if( field.FieldType.IsEnum ) {
			// Enum fields are read as their integer value.
			field.SetValue( obj, data.GetInt( serializeName ) );
		}
		else if ( field.FieldType == typeof( Vector2 ) ) {
			// A Vector2 comes from a nested CommandData whose integer x and y keys become its
			// components, e.g. {x:3, y:4} gives (3, 4).
			cdata = data.GetCommandData( serializeName );
			var value = new Vector2( cdata.GetInt( "x" ), cdata.GetInt( "y" ) );
			field.SetValue( obj, value );
		}
		else if ( field.FieldType == typeof( ArrayList ) ) {
			Debug.LogWarning( string.Format("Cannot deserialize field {0} of WeaponType array {1}", serializeName, field.FieldType ) );
			DeserializeArray( obj, field, serializeName, data );
		}
		else {
			// Any other type is deserialized recursively. A null nested entry leaves the field
			// untouched, and any exception, such as a type Activator cannot construct, is logged
			// and not rethrown.
			try {
				cdata = data.GetCommandData( serializeName );
				if( cdata != null ) {
					var subObject = Deserialize( field.FieldType, cdata );
					field.SetValue( obj, subObject );
				}
			}
			catch( Exception ex ) {
				Debug.LogWarning( string.Format("Cannot deserialize field {0} of type {1}, exceptrion: {2}", serializeName, field.FieldType, ex ) );
			}
		}
	}

	private static string CommandSerializableName( FieldInfo fi ) {
		var attr = (CommandDeserializable)Attribute.GetCustomAttribute( fi, typeof( CommandDeserializable ) );

		if( attr == null ) return null;

		// An attribute whose Name is null or empty falls back to the field's own name as the key.
		if( string.IsNullOrEmpty( attr.Name ) ) return fi.Name;
		else return attr.Name;
	}

	private static void DeserializeArray( System.Object obj, FieldInfo fi, string fieldName, CommandData data ) {
	}
}
