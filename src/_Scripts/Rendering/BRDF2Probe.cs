/*
 * Replaces each baked light probe's spherical-harmonics lighting with a synthetic rig built around
 * the scene's StageLight, run from the component's context menu. Colors from _BRDFTexture light
 * both ends of the light's axis, and a fixed halved tint lights both ends of its right and up
 * axes. Everything is summed into a new array that is then assigned to
 * LightmapSettings.lightProbes; without a StageLight nothing changes.
 */
using UnityEngine;

public class BRDF2Probe : MonoBehaviour
{
	[Range(0, 1)]
	public float _Intensity = 1f;

	public Texture2D _BRDFTexture;

	Vector3[] positions;
	float[] coefficients;

	/// <summary>
	/// Projects one directional light onto nine second-order SH basis values and adds, rather than
	/// writes, them into a probe's 27 floats, stored basis-major as RGB triples from index.
	/// </summary>
	void AddSHDirectionalLight (Color color, Vector3 direction,float intensity, float[] coefficients, int index)
	{
		float Y00 = 0.2820948f; //0.5 * sqrt(1/pi);
		float Y1 = 0.48860252f;//0.5 * sqrt(3/pi);
		float Y2 = 1.0925485f;//0.5*sqrt(15/pi);
		float Y20 = 0.9461747f;//0.75*sqrt(5/pi);
		float Y22 = 0.54627424f;//0.25*sqrt(15/pi);
		float oneThird = 0.33333334f;
		
		float[] tempSH = new float[9];
		
		tempSH[0] = Y00;
		
		tempSH[1] = -direction.y * Y1;
		tempSH[2] = direction.z * Y1;
		tempSH[3] = -direction.x * Y1;
		
		tempSH[4] = direction.x * direction.y * Y2;
		tempSH[5] = -direction.y * direction.z * Y2;
		tempSH[6] = (direction.z * direction.z - oneThird) * Y20;
		tempSH[7] = -direction.x * direction.z * Y2;
		tempSH[8] = (direction.x * direction.x - direction.y * direction.y) * Y22;
		
		float normalization = 2.956793f;//16*pi/17
		
		intensity *= 2.0f;
		
		// Each channel is color times twice the intensity times the normalization, then scaled per
		// basis value.
		float r = (color.r*intensity)*normalization;
		float g = (color.g*intensity)*normalization;
		float b = (color.b*intensity)*normalization;
		for(int i=0;i<9;i++)
		{
			float L = tempSH[i];
			// For example, basis 2 puts red, green and blue at index+6, index+7 and index+8.
			coefficients[index + i*3+0] += L*r;
			coefficients[index + i*3+1] += L*g;
			coefficients[index + i*3+2] += L*b;
		}
		
	}

	[ContextMenu("Convert BRDF")]
	void ConvertBRDF()
	{
		positions = LightmapSettings.lightProbes.positions;
		coefficients = new float[LightmapSettings.lightProbes.coefficients.Length];
		int count = LightmapSettings.lightProbes.count;

		StageLight stageLight = GameObject.FindObjectOfType<StageLight>();

		int nSHChannel = 27;

		float intensity = _Intensity;

		if(stageLight != null)
		{
			for(int i=0;i<coefficients.Length;i++)
			{
				coefficients[i] = 0;
			}

			// Negating forward points back toward the light.
			Vector3 lightDir = -stageLight.transform.forward;
			for(int i=0;i<count;i++)
			{
				Vector3 dir = lightDir;

				Color color1 = new Color(0.7372549f, 0.61960787f, 0.4627451f);
				Color color2 = _BRDFTexture.GetPixelBilinear(1, 0);
				// Texture samples at u=1 and u=0 light the facing and opposite sides.
				AddSHDirectionalLight(color2, dir, intensity, coefficients, i * nSHChannel);
				
				color2 = _BRDFTexture.GetPixelBilinear(0, 0);

				AddSHDirectionalLight(color2, -dir, intensity, coefficients, i * nSHChannel);
				
				Color color3 = new Color(0.3372549f, 0.35686275f, 0.42352942f)*0.5f;
				dir = stageLight.transform.right;
				color2 = _BRDFTexture.GetPixelBilinear(0.5f, 0);
				AddSHDirectionalLight(color3, dir, intensity, coefficients, i * nSHChannel);
				AddSHDirectionalLight(color3, -dir, intensity, coefficients, i * nSHChannel);
				
				dir = stageLight.transform.up;
				color2 = _BRDFTexture.GetPixelBilinear(0.5f, 0.1f);
				AddSHDirectionalLight(color3, dir, intensity, coefficients, i * nSHChannel);
				AddSHDirectionalLight(color3, -dir, intensity, coefficients, i * nSHChannel);
			}

			// Writing the array back applies the new values to the probes.
			LightmapSettings.lightProbes.coefficients = coefficients;
		}
	}
}
