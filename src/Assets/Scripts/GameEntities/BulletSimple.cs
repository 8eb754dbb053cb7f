/*
 * Moves a straight-flying bullet by its velocity plus the camera scroll. On any trigger contact it
 * damages an enemy or a player, depending on who fired it, then destroys itself as a hit. The hit
 * effect plays only if the struck target still has health or shield left.
 */
using UnityEngine;

public class BulletSimple : Bullet
{
	//=========================================================================================
	protected override void	Update()
	{
		base.Update();

		Position += (m_vSpeed + GameCamera.scrollSpeed * scrollSpeedModifier) * Time.deltaTime;
	}

	//=========================================================================================
	private void    OnTriggerEnter(Collider other)
	{
        OnHit(other);
    }

    //=========================================================================================
    protected override void    OnHit(Collider other, Player player = null)
    {
        // Stays 0, so no effect plays, when a player bullet hits a collider without a rigidbody or
        // an enemy bullet hits something other than a player. Rigidbodies without an Enemy count
        // as 1.
        float fBulletHealth = 0;
        if (projectedByPlayer)
        {
			//	Enemy
			Rigidbody   rb = other.attachedRigidbody;
            if (rb != null)
            {
                Enemy   enemy = rb.GetComponent<Enemy>();
                if (enemy != null)
                {
                    enemy.TakeDamage(Damage, m_COTransform.position);
                    // Read after the damage, so a killing shot shows no effect.
                    fBulletHealth = enemy.health;
                }
                else
                {
                    fBulletHealth = 1;
                }
            }

        }
        else
        {
            //  Player
            if (player == null)
                player = other.gameObject.GetComponent<Player>();

			if (player != null)
            {
                player.TakeBulletDamage(this);
                fBulletHealth = player.Shield;
            }
        }

        //Don't apply FX if the bullet was too weak
        if (onHitFxIdx > 0 && fBulletHealth > 0)
        {
            TSingleton<FXManager>.singleton.HitFX(onHitFxIdx - 1, this);
        }

        DestroyBullet(true);
    }

    //=========================================================================================
    protected override void EvGameOver()
    {
        //  Shouldn't do anything on Game Over
    }
}
