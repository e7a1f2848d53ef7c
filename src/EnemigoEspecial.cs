/*
 * Base for special enemies, with an empty virtual IniciarAtaque for subclasses to override.
 */
using UnityEngine;

public class EnemigoEspecial : MonoBehaviour 
{
	public virtual void IniciarAtaque()
	{
	}
}
