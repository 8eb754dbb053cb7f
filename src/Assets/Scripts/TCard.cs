using UnityEngine;

/// <summary>
/// Pojedyncza karta w grze.
/// </summary>
public class TCard : MonoBehaviour
{
	/// <summary>
	/// Identyfikator karty, automatycznie na bazie tekstury.
	/// </summary>
	public string		_CardID;
	/// <summary>
	/// Kolejny numer karty w Bestiariuszu.
	/// </summary>
	public int			_CardNumber;	
	/// <summary>
	/// Prawdopodobieñstwo zdobycia na poziomie Normal.
	/// </summary>
	public float		_ProbNormal;
	/// <summary>
	/// Prawdopodobieñstwo zdobycia na poziomie Hard.
	/// </summary>
	public float		_ProbHard;
	/// <summary>
	/// Prawdopodobieñstwo zdobycia na poziomie Insane.
	/// </summary>
	public float		_ProbInsine;
	/// <summary>
	/// Prawdopodobieñstwo zdobycia na poziomie Nightmare.
	/// </summary>
	public float		_ProbNightmare;
	/// <summary>
	/// Identyfikator opisu grace¿owego karty.
	/// </summary>
	public string		_DescriptionID;
	/// <summary>
	/// Œcie¿ka do pliku tekstury na karcie.
	/// </summary>
	public string		_TextureResourcePath;
	/// <summary>
	/// Offset obrazu z tekstury karty, podany id tekstury na planszy.
	/// </summary>
	public int			_TextureOffset;
	/// <summary>
	/// Identyfikator ikony wêz³a na karcie (ramka na pozycjê zbieraln¹).
	/// </summary>
	public int			_IconID;
	/// <summary>
	/// Czy karta jest z³ota, wiêcej wartoœci, trudniej uzyskaæ.
	/// </summary>
	public bool			_Gold;
	/// <summary>
	/// Etapy os¹gania karty.
	/// </summary>
	public bool[]		_AvailableAtStage;
	/// <summary>
	/// Etapy Turniejowe osi¹gania kart
	/// </summary>
	public bool[]		_AvailableAtTournament;
	/// <summary>
	/// Maksymalna iloœæ kart
	/// </summary>
	public int			_MaxNumber = 2;
	
	/// <summary>
	/// Czy nie ma wolnego miejsca na kartê.
	/// </summary>
	public bool IsMaxNumber
	{
		get	{
			return PlayerPrefsWrapper.GetIntSecure(_CardID, 0) >= _MaxNumber;
		}
	}

	/// <summary>
	/// Czy karta jest dostêpna na danym etapie.
	/// </summary>
	/// <param name="eStageType">Rodzaj rozgrywki.</param>
	/// <param name="eDifficulty">Obecny poziom trudnoœci.</param>
	/// <param name="nStageNr">Numer etapu.</param>
	/// <returns>Czy karta jest dostêpna.</returns>
	public virtual bool IsAvailableAtStage(GameSettings.EStageType eStageType, EGameDifficulty eDifficulty, int nStageNr)
	{
		switch (eStageType)
		{
		case GameSettings.EStageType.NORMAL:
			return IsAvailableAtNormalStage(nStageNr) && GetProbability(eDifficulty) > 0;
		case GameSettings.EStageType.TOURNAMENT:
			if (Tournament.singleton != null)
			{
				return IsAvailableAtTournament(Tournament.singleton.LevelID()) && GetProbability(eDifficulty) > 0;
			}
			break;
		case GameSettings.EStageType.BONUS:
			/// Nie ma kart w bonusie.
			break;
		}
		return false;
	}

	/// <summary>
	/// Czy karta jest dostêpna na normalnym etapie.
	/// </summary>
	/// <param name="nStageNr">Numer etapu.</param>
	/// <returns>Czy karta jest dostêpna.</returns>
	private bool IsAvailableAtNormalStage(int nStageNr)
	{
		if(nStageNr > 0 && nStageNr <= _AvailableAtStage.Length)
		{
			return _AvailableAtStage[nStageNr - 1];
		}
		return false;
	}
	/// <summary>
	/// Czy karta jest dostêpna na turniejowym etapie.
	/// </summary>
	/// <param name="nStageNr">Numer etapu.</param>
	/// <returns>Czy karta jest dostêpna.</returns>
	private bool IsAvailableAtTournament(int nStageNr)
	{
		if(nStageNr > 0 && nStageNr <= _AvailableAtTournament.Length)
		{
			return _AvailableAtTournament[nStageNr - 1];
		}
		return false;
	}
	/// <summary>
	/// Prawdopodobieñstwo zdobycia karty wg aktualnego poziomu trudnoœci.
	/// </summary>
	/// <param name="eDifficulty">Poziom trudnoœci.</param>
	/// <returns>Prawdopodobieñstwo na op. 0-1.</returns>
	public float GetProbability(EGameDifficulty eDifficulty)
	{
		switch(eDifficulty)
		{
		case EGameDifficulty.Default:
			return _ProbNormal;
		case EGameDifficulty.Hard:
			return _ProbHard;
		case EGameDifficulty.Insane:
			return _ProbInsine;
		case EGameDifficulty.Nightmare:
			return _ProbNightmare;
		}
		return 0;
	}

	/// <summary>
	/// Sprawdza czy karta zosta³a znaleziona na podstawie przedzia³u prawdopodobieñstwa.
	/// </summary>
	/// <param name="eDifficulty">Aktualny poziom trudnoœci.</param>
	/// <param name="fProbability">Prawdopodobieñstwo znalezienie obserwowanej karty.</param>
	/// <returns>Czy karta zosta³a znaleziona.</returns>
	public bool DidFoundCard(EGameDifficulty eDifficulty, float fProbability)
	{
		switch(eDifficulty)
		{
		case EGameDifficulty.Default:
			return fProbability >= _ProbNormal;
		case EGameDifficulty.Hard:
			return fProbability >= _ProbHard;
		case EGameDifficulty.Insane:
			return fProbability >= _ProbInsine;
		case EGameDifficulty.Nightmare:
			return fProbability >= _ProbNightmare;
		}
		return false;
	}

	/// <summary>
	/// Informacja o zebraniu karty.
	/// </summary>
	public virtual void EvCollectedCard()
	{}

	/// <summary>
	/// Wartoœæ premi¹ jak¹ daje karta przy wznowieniu symulacji.
	/// </summary>
	/// <returns>Wartoœæ z przedzia³u 0~1.</returns>
	public virtual float GetValue()
	{
		return 0;
	}

	/// <summary>
	/// Materia³y karty (sprity) wg _CardID.
	/// </summary>
	/// <returns>Wytoczony materia³.</returns>
	public Sprite LoadSprite()
	{
		Sprite[] sprites = Resources.LoadAll<Sprite>("Bestiary/" + _TextureResourcePath);
		for(int i = 0; i != sprites.Length; i++)
		{
			if(sprites[i].name == _CardID)
			{
				return sprites[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Ekstrakcja tekstury karty.
	/// </summary>
	/// <returns>Wydobyta tekstury.</returns>
	public Texture2D LoadTexture ()
	{
		Texture2D tTexture = Resources.Load<Texture2D>("Bestiary/" + _TextureResourcePath);
		return tTexture;
	}

}
