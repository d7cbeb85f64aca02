/*
 * These tests cover a spawner that scatters prefab copies across a box and brightens their
 * colours, a sprite tinted from the ground beneath it, SaltoFalso moving toward a target, and a
 * warm-up that cycles sprite libraries. Block reads colours from a renderer's
 * MaterialPropertyBlock, not from its shared materials.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.U2D.Animation;
using Xunit;

public class SceneryTests : GameTest
{
    static Color Block(Renderer r, string property)
    {
        var block = new MaterialPropertyBlock();
        r.GetPropertyBlock(block);
        return block.GetColor(Shader.PropertyToID(property));
    }

    [Fact]
    public void PrefabSpawner_ScattersOnTheBoxFloor_BrighteningBaseColorBeforeColor()
    {
        Engine.Build(() =>
        {
            var both = new Material("Both");
            both.SetColor("_BaseColor", new Color(0.4f, 0.4f, 0.4f));
            both.SetColor("_Color", new Color(0.2f, 0.2f, 0.2f));
            var legacy = new Material("Legacy");
            legacy.SetColor("_Color", new Color(0.2f, 0.2f, 0.2f));
            var roca = Obj("Roca", Vector3.zero, prefabs.transform);
            Add<Renderer>(roca, ("sharedMaterials", new[] { both }));
            Add<Renderer>(Obj("Musgo", Vector3.zero, roca.transform), ("sharedMaterials", new[] { legacy }));
            var box = Obj("Volumen", new Vector3(0, 2, 0));
            Add<BoxCollider>(box, ("size", new Vector3(10, 2, 10)));
            // Five copies at brightness 2. Both's _BaseColor of 0.4 should become 0.8. The child
            // Musgo's material has only _Color, which should go from 0.2 to 0.4.
            Add<PrefabSpawnerVolume>(box, ("cantidadAInstanciar", 5), ("prefabsDisponibles", new List<GameObject> { roca }),
                ("aplicarBrillo", true), ("brilloMultiplicador", 2f));
        });
        Run(0.1f);

        var rocks = All<Renderer>().Where(r => r.name == "Roca(Clone)").ToList();
        Assert.Equal(5, rocks.Count);
        foreach (var rock in rocks)
        {
            // The box is centred at y 2 and 2 high, so its floor is at y 1. Copies are expected at
            // 0.99, within ±5 on x and z of its 10 by 10 extent.
            Assert.Equal(0.99f, rock.transform.position.y, 3);
            Assert.InRange(rock.transform.position.x, -5f, 5f);
            Assert.InRange(rock.transform.position.z, -5f, 5f);
            Assert.Equal(new Color(0.8f, 0.8f, 0.8f), Block(rock, "_BaseColor"));
            // Where a material has _BaseColor, only that is expected in the block, leaving _Color
            // at default.
            Assert.Equal(default, Block(rock, "_Color"));
            Assert.Equal(new Color(0.4f, 0.4f, 0.4f), Block(rock.GetComponentsInChildren<Renderer>()[1], "_Color"));
        }
    }

    [Fact]
    public void Camouflage_TintsTheSpriteWithTheGroundTexture_OrItsColour()
    {
        Material ground = null;
        SpriteRenderer sprite = null;
        Engine.Build(() =>
        {
            var tex = new Texture2D(2, 2);
            for (int x = 0; x < 2; x++)
                for (int y = 0; y < 2; y++) tex.SetPixel(x, y, new Color(0.2f, 0.6f, 0.1f));
            ground = new Material("Suelo");
            ground.SetTexture("_BaseMap", tex);
            ground.SetColor("_BaseColor", new Color(0.9f, 0.1f, 0.1f));
            var floor = Obj("Suelo", new Vector3(0, -0.5f, 0), layer: 6);
            Add<BoxCollider>(floor, ("size", new Vector3(20, 1, 20)));
            Add<Renderer>(floor, ("sharedMaterials", new[] { ground }));
            var bush = Obj("Arbusto", new Vector3(1, 1, 1));
            sprite = Add<SpriteRenderer>(bush);
            // Layer 6 as a mask is 1 << 6. The floor's top is at y 0, below the bush.
            Add<SpriteCamouflageFromGround>(bush, ("groundLayer", (LayerMask)(1 << 6)));
        });

        Run(0.1f);
        Assert.Equal(new Color(0.2f, 0.6f, 0.1f), sprite.color);

        // Without a texture, the tint is expected to fall back to _BaseColor.
        ground.SetTexture("_BaseMap", null);
        Run(0.1f);
        Assert.Equal(new Color(0.9f, 0.1f, 0.1f), sprite.color);
    }

    [Fact]
    public void SaltoFalso_SlidesOverTheGroundTowardItsTarget()
    {
        SaltoFalso salto = null;
        // The target is at x 10.1 and y 5. The test expects half the x distance after 0.5 s, y
        // held at 0, and x at the target by 1.5 s.
        Engine.Build(() => salto = Add<SaltoFalso>(Obj("SaltoFalso"), ("target", Obj("Target", new Vector3(10.1f, 5, 0)).transform)));

        Run(0.5f);
        Assert.InRange(salto.transform.position.x, 4.8f, 5.2f);
        Assert.Equal(0f, salto.transform.position.y);
        Run(1f);
        Assert.Equal(10.1f, salto.transform.position.x, 3);
    }

    [Fact]
    public void SpriteLibraryWarmup_RunsEachLibraryThroughATemporaryLibraryAndCleansUp()
    {
        Engine.Build(() => Add<SpriteLibraryWarmup>(Obj("Warmup"),
            ("libraries", new[] { new SpriteLibraryAsset("Bichi"), new SpriteLibraryAsset("Enemigos") })));
        // Right after the build, before any frame, there should be one library holding the last
        // asset and one resolver. Both are gone one frame later.
        var library = Assert.Single(All<SpriteLibrary>());
        Assert.Equal("Enemigos", library.spriteLibraryAsset.name);
        Assert.Single(All<SpriteResolver>());

        Run(0.1f);

        Assert.Empty(All<SpriteLibrary>());
        Assert.Empty(All<SpriteResolver>());
    }
}
