/*
 * One component serves enemy bullets, fire particles and melee hitboxes, choosing its role in
 * Start from the object's name. Bullets aim at the player, fly forward and destroy themselves once
 * out of range. The other roles hand their parts to the root ConEnemy, set their damage, then
 * switch off Update. Hits subtract damagePower from the life stored on the main camera's
 * ConChara2, clamped at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class AtkEnemy : MonoBehaviour
{
    public int damagePower = 5;
    private ConChara2 CC2chash;
    private Transform thisTrs;
    private Vector3 syatei;
    private byte bulletSpeed = 5;

    public virtual void Start()
    {
        CC2chash = (ConChara2)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(ConChara2));
        if (name == "Bullet" || name == "Bullet(Clone)")
        {
            thisTrs = transform;
            var position = GameObject.FindGameObjectWithTag("Player").transform.position;
            // Aims one unit above the player's pivot rather than at its feet.
            position.y = position.y + 1;
            thisTrs.LookAt(position);
            // Start point kept so Update can measure how far the bullet has travelled.
            syatei = thisTrs.position;
            // The integer Range excludes its maximum, so speed is 5 to 10.
            bulletSpeed = (byte) UnityEngine.Random.Range(5, 11);
            settingDP(10);
            addStageHosei();
        }
        else
        {
            var root = transform.root;
            var conEnemy = (ConEnemy)root.GetComponent(typeof(ConEnemy));
            if (root.name == "man_gun" || root.name == "man_gun(Clone)")
            {
                conEnemy.gunTrs = transform;
                // On a gun-carrying root this component only passes its transform to ConEnemy and
                // removes itself.
                Destroy(this);
            }
            else if (name == "fire")
            {
                conEnemy.fire = (ParticleSystem)GetComponent(typeof(ParticleSystem));
                settingDP(2);
            }
            else
            {
                conEnemy.colChash = (BoxCollider)collider;
                setEnemyDP(root.name);
            }
            addStageHosei();
            // Disabling stops Update only; trigger and particle callbacks still reach a disabled
            // component.
            enabled = false;
        }
    }

    public virtual void Update()
    {
        if (isBullet())
        {
            transform.position = transform.position + transform.forward*bulletSpeed*Time.deltaTime;
            // 500 is a squared distance, about 22.4 units from the start point.
            if ((syatei - thisTrs.position).sqrMagnitude > 500)
                Destroy(gameObject);
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Player")
        {
            CC2chash.life = CC2chash.life - damagePower;
            CC2chash.chara.animation.Play("damage");
            col.audio.PlayOneShot(CC2chash.se_playerDamage);
            if (CC2chash.life < 0)
                CC2chash.life = 0;
            if (isBullet())
                Destroy(gameObject);
            else
                collider.enabled = false;
        }
    }

    public virtual void settingDP(int m_dmg) => damagePower = m_dmg;

    public virtual void addStageHosei()
    {
        // Damage is scaled by stage tier and truncated, e.g. 3 at stage 15 gives 3.6, stored as 3;
        // stage 36 with 10 gives 15.
        var stageNum = PlayerPrefs.GetInt("selectStage", 1);
        if (stageNum > 35)
            settingDP((int) (damagePower*1.5f));
        else if (stageNum > 30)
            settingDP((int) (damagePower*1.4f));
        else if (stageNum > 20)
            settingDP((int) (damagePower*1.3f));
        else if (stageNum > 10)
            settingDP((int) (damagePower*1.2f));
    }

    public virtual bool isBullet() => name == "Bullet" || name == "Bullet(Clone)";

    public virtual void OnParticleCollision(GameObject other)
    {
        if (other.tag == "Player")
        {
            // Particle hits skip the damage sound and leave the emitter active.
            CC2chash.life = CC2chash.life - damagePower;
            CC2chash.chara.animation.Play("damage");
            if (CC2chash.life < 0)
                CC2chash.life = 0;
        }
    }

    public virtual void setEnemyDP(string m_name)
    {
        // Unmatched names keep the damagePower set in the Inspector, 5 by default.
        if (m_name == "man1" || m_name == "man1(Clone)") settingDP(3);
        else if (m_name == "man2" || m_name == "man2(Clone)") settingDP(5);
        else if (m_name == "man_bat" || m_name == "man_bat(Clone)") settingDP(9);
        else if (m_name == "man2_knife" || m_name == "man2_knife(Clone)") settingDP(13);
        else if (m_name == "man2_sword" || m_name == "man2_sword(Clone)") settingDP(20);
    }
}
