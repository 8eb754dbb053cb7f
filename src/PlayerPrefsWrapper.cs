/*
 * Wraps Unity's PlayerPrefs in two parallel sets of typed getters and setters: a plain set that
 * passes straight through, and a Secure set that goes through the nested SecurePrefs class.
 * SecurePrefs stores every value as a string under an encoded name. Both the name and the value
 * pass through Encrypt, which XORs their bytes with m_tByteKey and writes them as dash-separated
 * hex pairs. Reads run the stored text through Decrypt and then parse it back to an int or float.
 * Two migration helpers move a single key between the plain form and the encoded form, using
 * delegate tables indexed by KeyType.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public static class PlayerPrefsWrapper
{
	/// <summary>
	/// This is the repeating XOR key shared by Encrypt and Decrypt. Secure entries are found by
	/// their encoded names, so changing this key makes every stored Secure key unreachable.
	/// </summary>
	static private byte[] m_tByteKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

	public static bool HasKey( string strKey )
	{
		return PlayerPrefs.HasKey( strKey );
	}

	/// <summary>
	/// This uses the one-argument SecurePrefs.HasKey, so it checks only the encoded name and
	/// ignores a plain entry that has the same name.
	/// </summary>
	public static bool HasKeySecure( string strKey )
	{
		return SecurePrefs.HasKey( strKey );
	}

	public static void DeleteKey( string strKey )
	{
		PlayerPrefs.DeleteKey( strKey );
	}

	/// <summary>
	/// SecurePrefs.DeleteKey(name) passes allowUncrypted true, so it removes both the encoded entry
	/// and any plain entry under the same name.
	/// </summary>
	public static void DeleteKeySecure( string strKey )
	{
		SecurePrefs.DeleteKey( strKey );
	}

	public static void LoadRepository( string repository_name )
	{
	}

	public static void SaveRepository( string repository_name )
	{
	}

	public static void SaveRepositoryCloud( string repository_name )
	{
	}

	/// <summary>
	/// The HasKey check makes deleting an absent repository key a no-op.
	/// </summary>
	public static void DeleteRepository( string repository_name )
	{
		if( PlayerPrefs.HasKey( repository_name ) )
		{
			PlayerPrefs.DeleteKey( repository_name );
		}
	}

	public static void SetInt( string strKey, int nValue )
	{
		PlayerPrefs.SetInt( strKey, nValue );
	}

	public static void SetIntSecure( string strKey, int nValue )
	{
		SecurePrefs.SetInt( strKey, nValue );
	}

	public static int GetInt( string strKey, int nDefaultValue = 0 )
	{
		return PlayerPrefs.GetInt( strKey, nDefaultValue );
	}

	public static int GetIntSecure( string strKey, int nDefaultValue = 0 )
	{
		return SecurePrefs.GetInt( strKey, nDefaultValue );
	}

	public static void SetFloat( string strKey, float fValue )
	{
		PlayerPrefs.SetFloat( strKey, fValue );
	}

	public static void SetFloatSecure( string strKey, float fValue )
	{
		SecurePrefs.SetFloat( strKey, fValue );
	}

	public static float GetFloat( string strKey, float fDefaultValue = 0.0f )
	{
		return PlayerPrefs.GetFloat( strKey, fDefaultValue );
	}

	/// <summary>
	/// Any exception from IDCloudWrapper.GetFloat is logged together with the key and swallowed,
	/// and the caller's default is returned instead.
	/// </summary>
	public static float GetFloatCloud( string strKey, float fDefaultValue = 0.0f )
	{
		try
		{
			return IDCloudWrapper.GetFloat( strKey, fDefaultValue );
		}
		catch( Exception e )
		{
			Debug.LogError( "GetFloatCloud Failed -> " + strKey + " -> " + e.Message );

			return fDefaultValue;
		}
	}

	public static float GetFloatSecure( string strKey, float fDefaultValue = 0.0f )
	{
		return SecurePrefs.GetFloat( strKey, fDefaultValue );
	}

	public static void SetString( string strKey, string strValue )
	{
		PlayerPrefs.SetString( strKey, strValue );
	}

	public static void SetStringSecure( string strKey, string strValue )
	{
		SecurePrefs.SetString( strKey, strValue );
	}

	public static string GetString( string strKey, string strDefaultValue = "" )
	{
		return PlayerPrefs.GetString( strKey, strDefaultValue );
	}

	public static string GetStringSecure( string strKey, string strDefaultValue = "" )
	{
		return SecurePrefs.GetString( strKey, strDefaultValue );
	}

	/// <summary>
	/// TryParse returns false for null, empty, non-numeric or out-of-range text. For example, "42"
	/// gives 42, while "4x" or "99999999999" gives nDefaultValue.
	/// </summary>
	public static int ParseInt( string strValue, int nDefaultValue )
	{
		int nParsedValue = 0;

		if( int.TryParse( strValue, out nParsedValue ) )
		{
			return nParsedValue;
		}

		return nDefaultValue;
	}

	/// <summary>
	/// This parses with the current culture's number format and returns fDefaultValue whenever
	/// TryParse fails.
	/// </summary>
	public static float ParseFloat( string strValue, float fDefaultValue )
	{
		float fParsedValue = 0.0f;

		if( float.TryParse( strValue, out fParsedValue ) )
		{
			return fParsedValue;
		}

		return fDefaultValue;
	}

	/// <summary>
	/// All public typed methods funnel into the private SetString and GetString at the bottom of
	/// this class, converting to and from text around them. The migration helpers also use the
	/// plain PlayerPrefsWrapper methods through the delegate tables.
	/// </summary>
	public static class SecurePrefs
	{
		/// <summary>
		/// The numeric values are used as indexes into s_GetPrefs and s_SetPrefs, so Float=0, Int=1
		/// and String=2 must match the order of the entries in those arrays.
		/// </summary>
		public enum KeyType
		{
			Float = 0,
			Int = 1,
			String = 2
		}

		private delegate object GetKeyDelegate( string name, string defaultValue );
		/// <summary>
		/// Each entry reads a plain PlayerPrefs value and returns it boxed. For numbers, an empty
		/// default means 0; any other default is parsed, and parsing throws FormatException on
		/// non-numeric text.
		/// </summary>
		static GetKeyDelegate[] s_GetPrefs = new GetKeyDelegate[3]
		{
			( string name, string defaultValue )
			=> 
			{
				return PlayerPrefsWrapper.GetFloat( name, defaultValue != String.Empty ? float.Parse(defaultValue) : 0.0f );
			},
			( string name, string defaultValue ) 
			=>
			{
				return PlayerPrefsWrapper.GetInt( name, defaultValue != String.Empty ? int.Parse(defaultValue) : 0 );
			},
			( string name, string defaultValue )
			=> 
			{
				return PlayerPrefsWrapper.GetString( name, defaultValue );
			}
		};

		private delegate object SetKeyDelegate( string name, string value );
		/// <summary>
		/// Each entry parses the text to its type, writes it to plain PlayerPrefs and returns the
		/// boxed parsed value. A value that fails to parse throws before anything is written.
		/// </summary>
		static SetKeyDelegate[] s_SetPrefs = new SetKeyDelegate[3]
		{
			( string name, string value ) 
			=> 
			{
				float fParsedValue = float.Parse( value );
				PlayerPrefsWrapper.SetFloat( name, float.Parse( value ) );

				return fParsedValue;
			},
			( string name, string value ) 
			=>
			{
				int nParsedValue = int.Parse( value );
				PlayerPrefsWrapper.SetInt( name, nParsedValue );

				return nParsedValue;
			},
			( string name, string value )
			=> 
			{
				PlayerPrefsWrapper.SetString( name, value );

				return value;
			}
		};

		public static bool HasKey( string name ) 
		{ 
			return PlayerPrefsWrapper.HasKey( PlayerPrefsWrapper.Encrypt( name ) ); 
		}
		
		/// <summary>
		/// The plain name is consulted only when the encoded name is absent and allowUncrypted is
		/// true.
		/// </summary>
		public static bool HasKey( string name, bool allowUncrypted ) 
		{
			string strName = PlayerPrefsWrapper.Encrypt( name );
			if( PlayerPrefsWrapper.HasKey( strName ) )
			{
				return true;
			}
			else if( allowUncrypted )
			{
				return PlayerPrefsWrapper.HasKey( name );
			}

			return false;
		}
		
		public static void DeleteKey( string name )
		{
			DeleteKey( name, true );
		}

		/// <summary>
		/// The two deletions are independent: the encoded entry is always removed if present, and
		/// the plain entry is removed only when allowUncrypted is true.
		/// </summary>
		public static void DeleteKey( string name, bool allowUncrypted )
		{
			string strName = PlayerPrefsWrapper.Encrypt( name );

			if( PlayerPrefsWrapper.HasKey( strName ) ) 
			{ 
				PlayerPrefsWrapper.DeleteKey( strName ); 
			}

			if( allowUncrypted && PlayerPrefsWrapper.HasKey( name ) ) 
			{ 
				PlayerPrefsWrapper.DeleteKey( name ); 
			}
		}
		
		public static void SetInt( string name, int value )
		{
			SetString( name, value.ToString(), KeyType.Int );
		}

		/// <summary>
		/// The default goes down as text, so a missing key round-trips to the same number. Stored
		/// text that is not an int, such as "1.5" written by SetFloat under the same name, makes
		/// int.Parse throw, and that is logged and answered with defaultValue.
		/// </summary>
		public static int GetInt( string name, int defaultValue )
		{
			try
			{
				return int.Parse( GetString( name, defaultValue.ToString(), KeyType.Int ) );
			}
			catch( Exception e )
			{
				Debug.LogError( "PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + e.Message );
				return defaultValue;
			}
		}
		
		/// <summary>
		/// The float is stored as its current-culture text, and GetFloat parses it back the same
		/// way.
		/// </summary>
		public static void SetFloat( string name, float value )
		{
			SetString( name, value.ToString(), KeyType.Float );
		}
		
		public static float GetFloat( string name, float defaultValue )
		{
			try
			{
				return float.Parse( GetString( name, defaultValue.ToString(), KeyType.Float ) );
			}
			catch( Exception e )
			{
				Debug.LogError( "PlayerPrefsWrapper -> nie udalo sie sparsowac klucza = " + name + "\n" + e.Message );
				return defaultValue;
			}
		}

		public static void SetString( string name, string value )
		{
			SetString( name, value, KeyType.String );
		}
		
		public static string GetString( string name, string defaultValue )
		{
			return GetString( name, defaultValue, KeyType.String );
		}

		/// <summary>
		/// The value is written in plain form before the encoded entry is deleted, so a parse
		/// failure throws while the encoded copy still exists. Passing false keeps the new plain
		/// entry. The method returns the boxed value, or null when no encoded key exists.
		/// </summary>
		public static object FromEncryptedToUnencrypted( string name, KeyType type )
		{
			if( HasKey( name ) )
			{
				var value = GetString( name, String.Empty, type );
				var returnedValue = s_SetPrefs[(int)type]( name, value );
				DeleteKey( name, false );

				return returnedValue;
			}

			return null;
		}

		/// <summary>
		/// The method reads the plain value before deleting it; the empty default turns a number
		/// into 0. It then stores value.ToString() in encoded form and returns the boxed value, or
		/// null when no plain key exists.
		/// </summary>
		public static object FromUnencrypredToEncrypted( string name, KeyType type )
		{
			if( PlayerPrefsWrapper.HasKey( name ) )
			{
				var value = s_GetPrefs[(int)type]( name, String.Empty );
				PlayerPrefsWrapper.DeleteKey( name );
				SetString( name, value.ToString(), type );

				return value;
			}

			return null;
		}
		
		/// <summary>
		/// The name and the value are both encoded, and an empty value stays an empty string.
		/// </summary>
		static private void SetString( string name, string value, KeyType type )
		{
			string strName = PlayerPrefsWrapper.Encrypt( name );
			string strValue = PlayerPrefsWrapper.Encrypt( value );
			PlayerPrefsWrapper.SetString( strName, strValue );
		}
		
		/// <summary>
		/// The default is returned only when the encoded name is absent. A stored empty string
		/// decrypts to an empty string and is returned as-is. Malformed stored text makes Decrypt
		/// throw to the caller.
		/// </summary>
		static private string GetString( string name, string defaultValue, KeyType type )
		{
			string strName = PlayerPrefsWrapper.Encrypt( name );
			if( PlayerPrefsWrapper.HasKey( strName ) )
			{
				string strValue = PlayerPrefsWrapper.GetString( strName, String.Empty );
				string strValueDecrypted = PlayerPrefsWrapper.Decrypt( strValue );
				return strValueDecrypted;
			}
			return defaultValue;
		}
	}

	/// <summary>
	/// Util.GetBytes turns the text into bytes, which are XORed in place. BitConverter.ToString
	/// then renders them as uppercase hex pairs joined by dashes, for example bytes 0x41 and 0x42
	/// become "41-42". Empty input returns empty without touching Util.
	/// </summary>
	static public string Encrypt( string strDecrypted )
	{
		if( strDecrypted != String.Empty )
		{
			var bytes = Util.GetBytes( strDecrypted );

			PlayerPrefsWrapper.EncryptDecrypt( bytes, m_tByteKey );
			string strResult = BitConverter.ToString( bytes );
			return strResult;
		}

		return String.Empty;
	}

	/// <summary>
	/// n bytes are encoded as 3n-1 characters, so (Length+1)/3 recovers n. For "41-42", (5+1)/3 = 2
	/// pairs, read at offsets 0 and 3. Text that is not in this form makes Convert.ToByte throw.
	/// </summary>
	static public string Decrypt( string strEncrypted )
	{
		if( strEncrypted != String.Empty )
		{
			int nCount = (strEncrypted.Length + 1) / 3;
			var bytes = new byte[ nCount ];

			for( int nI = 0; nI < nCount; nI++ )
			{
				bytes[ nI ] = Convert.ToByte( strEncrypted.Substring( 3 * nI, 2 ), 16 );
			}

			PlayerPrefsWrapper.EncryptDecrypt( bytes, m_tByteKey );
			var strResult = Util.GetString( bytes );
			return strResult;
		}

		return String.Empty;
	}

	/// <summary>
	/// This XORs each byte with the key, cycling the key index. With a 6-byte key, data[6] uses
	/// key[0] and data[7] uses key[1]. Applying it twice with the same key restores the input,
	/// which is why Encrypt and Decrypt can share it.
	/// </summary>
	static public void EncryptDecrypt( byte[] data, byte[] key )
	{
		if( data == null )
		{
			throw new ArgumentNullException( "data" );
		}

		if( key == null )
		{
			throw new ArgumentNullException( "key" );
		}

		if( key.Length == 0 )
		{
			throw new ArgumentOutOfRangeException( "key cannot be empty" );
		}

		int nCountIndex = 0;

		for( int nI = 0; nI < data.Length; nI++ )
		{
			data[ nI ] = (byte)( data[ nI ] ^ key[ nCountIndex ] );
			nCountIndex++;

			if( nCountIndex >= key.Length ) 
			{ 
				nCountIndex = 0; 
			}
		}
	}

	/// <summary>
	/// The Conditional attribute removes calls to Log from compiled code unless the ENABLE_LOGS
	/// symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("ENABLE_LOGS")]
	static private void Log( string strLog )
	{
	}
}
