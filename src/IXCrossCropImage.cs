/*
 * Asynchronously crops an image file by a coordinates string, returning an object.
 */
using System;
using System.Threading.Tasks;

namespace DrameVia
{
    public interface IXCrossCropImage
    {
        Task<Object> CropImageFromOriginalToBytes(string filePath, string coordenadas);
    }
}
