/*
 * Builds a sprite atlas of a shell effect on one render texture and can save it as a PNG.
 * Recording walks SectorsToRender, colors the effect for each sector, waits, then takes
 * _spritesCount snapshots with the camera shifted so each snapshot lands in its own cell. Sectors
 * map to columns and frames to rows. The camera never clears while rendering into the texture, so
 * earlier cells survive. OnEnable clears the texture to black first. The inspector bools act as
 * one-shot buttons that Update polls and resets.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AstroLords.Domain;
using UnityEngine;
using Random = UnityEngine.Random;

namespace AstroLords.ShellRender
{
    public class EffectsAtlasManager : MonoBehaviour
    {
        public List<WeaponSector> SectorsToRender = new List<WeaponSector>() { WeaponSector.Basic, WeaponSector.Level1, WeaponSector.Level2, WeaponSector.Level3, WeaponSector.Unique };

        [SerializeField] private new Camera _camera;
        [SerializeField] private bool _saveTexture;
        [SerializeField] private bool _renderToTexture;
        [SerializeField] private bool _showRandomLine;
        [SerializeField] private RenderTexture _renderTexture;
        [SerializeField] private EffectColorTweener _shellColoring;
        [SerializeField] private LinedEffectView _linedShell;
        [SerializeField] private Transform _linedShellStart;
        [SerializeField] private Transform _linedShellEnd;
        [SerializeField] private bool _record;
        [SerializeField] private int _spritesCount = 6;
        [SerializeField] private float _spritesDelay = 0.3f;
        [SerializeField] private float _spritesStartDelay = 1.0f;
        [SerializeField] private string _savedTexture = "Test";

        /// <summary>
        /// Encodes the texture as PNG and writes it under Application.dataPath, so fileName is a
        /// path relative to the project's data folder. File.Open throws if the folder in that path
        /// does not exist.
        /// </summary>
        public static void SaveTextureToFile(Texture2D tex, string fileName) {
            byte[] pngShot = tex.EncodeToPNG();
            FileStream file = File.Open (Application.dataPath + "/" + fileName, FileMode.OpenOrCreate);
            BinaryWriter binary = new BinaryWriter (file);
            binary.Write (pngShot);
            file.Close ();
        }

        void SaveRenderTexture() {
            // Uses the width for both sides, so the render texture is taken to be square. RGB24
            // drops the alpha channel.
            int size = _renderTexture.width;
            Texture2D texture = new Texture2D(size, size, TextureFormat.RGB24, false);
            // ReadPixels copies from whatever RenderTexture.active is, so the target has to be
            // made active first and released afterwards.
            RenderTexture.active = _renderTexture;
            texture.ReadPixels(new Rect(0, 0, size, size), 0, 0);
            RenderTexture.active = null;
            SaveTextureToFile(texture, string.Format("ShellsRenderer/Output/{0}.png", _savedTexture));
        }

        void RenderToTexture() {
            // Renders once into _renderTexture without clearing, drawing over what is already
            // there, then restores the skybox clear and a null target so the camera renders
            // normally again.
            _camera.targetTexture = _renderTexture;
            _camera.clearFlags = CameraClearFlags.Nothing;
            _camera.Render();
            _camera.clearFlags = CameraClearFlags.Skybox;
            _camera.targetTexture = null;
        }

        void OnEnable() {
            // Clearing to black gives the atlas a known background before any cell is drawn.
            RenderTexture.active = _renderTexture;
            GL.Clear(true, true, Color.black);
            RenderTexture.active = null;
            if (_record) {
                StartRecording();
            }
        }

        void Update() {
            if (_saveTexture) {
                // Each flag is reset before its action so one inspector tick triggers exactly one
                // run.
                _saveTexture = false;
                SaveRenderTexture();
            }
            if (_renderToTexture) {
                _renderToTexture = false;
                RenderToTexture();
            }
            if (_showRandomLine) {
                _showRandomLine = false;
                ShowRandomLine();
            }
        }

        /// <summary>
        /// Debug preview that shows the lined effect in Level1 colors between two random points,
        /// each axis in the range -150 to 150, then hides it again after 0.8 seconds.
        /// </summary>
        private void ShowRandomLine() {
            _linedShell.gameObject.SetActive(true);
            _shellColoring.SetColor(WeaponSector.Level1);
            _linedShell.UpdateView(new Vector3(Random.value - .5f, Random.value - .5f, 0) * 300, new Vector3(Random.value - .5f, Random.value - .5f, 0) * 300);
            MonoBehaviourInstance.ExecuteAfterDelay(.8f, () => {
                _linedShell.gameObject.SetActive(false);
            });
        }

        void StartRecording() {
            StartCoroutine(Recording());
        }

        IEnumerator Recording() {
            foreach (WeaponSector weaponSector in SectorsToRender) {
                _shellColoring.SetColor(weaponSector);
                // The effect stays hidden for _spritesStartDelay after the new color is applied,
                // then is shown stretched between the two anchor transforms before its frames are
                // captured.
                if (_linedShell != null) {
                    _linedShell.gameObject.SetActive(false);
                }
                yield return new WaitForSeconds(_spritesStartDelay);
                if (_linedShell != null) {
                    _linedShell.gameObject.SetActive(true);
                    _linedShell.UpdateView(_linedShellStart.position, _linedShellEnd.position);
                }
                for (int spriteInd = 0; spriteInd < _spritesCount; spriteInd++) {
                    SetCameraPosition(weaponSector, spriteInd);
                    RenderToTexture();
                    // Each wait lets the effect advance before the next cell is rendered.
                    yield return new WaitForSeconds(_spritesDelay);
                }
            }
            // Saves once, after every sector has been drawn into the texture.
            SaveRenderTexture();
        }

        /// <summary>
        /// Moves the camera so that content at the world origin lands in the cell's center. The
        /// column is the sector's index from the left and the row is spriteInd from the top. For
        /// orthographicSize 5 with five sectors, cameraSize is 10 and cells are 2 wide. Sector
        /// index 0 then gives offsetX = 5 - 2 * 0.5 = 4, which puts the origin in the leftmost
        /// column. A sector missing from the list has IndexOf -1 and falls outside the grid.
        /// </summary>
        private void SetCameraPosition(WeaponSector weaponSector, int spriteInd) {
            float cameraSize = _camera.orthographicSize * 2.0f;
            float cellWidthX = cameraSize / SectorsToRender.Count;
            float offsetX = cameraSize * 0.5f - cellWidthX * (0.5f + SectorsToRender.IndexOf(weaponSector));
            float cellWidthY = cameraSize / _spritesCount;
            float offsetY = -cameraSize * 0.5f + cellWidthY * (0.5f + spriteInd);
            _camera.transform.position = new Vector3(offsetX, offsetY, _camera.transform.position.z);
        }
    }
}
