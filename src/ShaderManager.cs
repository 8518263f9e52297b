/*
 * Compares a shader with the built-in Diffuse shader, which is looked up once.
 */
using UnityEngine;

public class ShaderManager {

	static Shader diffuse = Shader.Find ("Diffuse");

	public static bool IsDiffuse (Shader shader) {
		return shader == diffuse;
	}
}
