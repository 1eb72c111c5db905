/*
 * Helpers that save image bytes to a public picture folder and read images or PDFs back as bytes.
 * RotateImage reads the EXIF orientation through GetRotation, shrinks the bitmap to a quarter of
 * each side, rotates it upright if needed and compresses it as JPEG at quality 90. GetImageBytes
 * recompresses at the shared imageCompressionQuality. Bitmaps are recycled and disposed after use
 * to free their native memory.
 */
using System;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Java.IO;
using Android.Provider;
using MediaStore = Android.Provider.MediaStore;
using File = Java.IO.File;
using Orientation = Android.Media.Orientation;

namespace EvraTo.Mobile.Seafarer.Droid.Helpers
{
    public static class ImageHelpers
    {
       

        /// <summary>
        /// Public and mutable, so a change applies to every later GetImageBytes call; JPEG quality
        /// runs from 0 to 100.
        /// </summary>
        public static int imageCompressionQuality = 30;

        public static string SaveFile(string collectionName, byte[] imageByte, string fileName)
        {

            // Subfolder of the public Pictures directory, e.g. Pictures/Receipts for
            // collectionName 'Receipts'.
            var storagePath = new File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures), collectionName);

            if (!storagePath.Exists())
            {
                //Create the storage directory if it does not exist
                storagePath.Mkdirs();
            }

            var file = new File(storagePath, fileName);
            var path = file.Path;

            // An existing file with the same name is overwritten.
            System.IO.File.WriteAllBytes(path, imageByte);
                
            return path;
        }



        public static byte[] RotateImage(string path)
        {
            var bitMap = BitmapFactory.DecodeFile(path);
            var rotation = ImageHelpers.GetRotation(path);
            
            // Each side is scaled to 25 percent, so a 4000x3000 photo becomes 1000x750, a
            // sixteenth of the pixels.
            var widthPercent = bitMap.Width * 0.25;
            var heightPercent = bitMap.Height * 0.25;
            
            // The results are truncated to whole pixels, e.g. a width of 1001 gives 250.25 and
            // then 250.
            var resizedBitMap = Bitmap.CreateScaledBitmap(bitMap, (int)widthPercent, (int)heightPercent, true);

            var finalImage = resizedBitMap;
            
            //Rotate only if rotation data found.
            if (rotation != 0)
            {
                var matrix = new Matrix();
                matrix.PostRotate(rotation);
                // Rotation builds a new bitmap; at 90 or 270 degrees width and height swap, e.g.
                // 1000x750 becomes 750x1000.
                finalImage = Bitmap.CreateBitmap(resizedBitMap, 0, 0, resizedBitMap.Width, resizedBitMap.Height, matrix, true);

                // The unrotated copy is freed here only when a rotated one replaced it; otherwise
                // finalImage is that same bitmap and is freed below.
                resizedBitMap.Recycle();
                resizedBitMap.Dispose();
            }

            
            byte[] bitmapData;
            using (var stream = new MemoryStream())
            {
                finalImage.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                bitmapData = stream.ToArray();
            }


            bitMap.Recycle();
            finalImage.Recycle();

            bitMap.Dispose();
            finalImage.Dispose();

  
            System.GC.Collect();



            return bitmapData;
        }
        private static int GetRotation(string filePath)
        {
            using (var exifInterface = new ExifInterface(filePath))
            {
                // A missing tag reads as Normal; mirrored or transposed orientations also fall to
                // the default and give 0.
                var orientation = (Orientation)exifInterface.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
                switch (orientation)
                {
                    case Orientation.Rotate90:
                        return 90;
                    case Orientation.Rotate180:
                        return 180;
                    case Orientation.Rotate270:
                        return 270;
                    default:
                        return 0;
                }
            }
        }
        public static byte[] GetImageBytes(string path)
        {

            var bitMap = BitmapFactory.DecodeFile(path);

            byte[] bitmapData;
            using (var stream = new MemoryStream())
            {
                // If the file cannot be decoded the bitmap is null, nothing is written and an
                // empty array is returned.
                bitMap?.Compress(Bitmap.CompressFormat.Jpeg, imageCompressionQuality, stream);
                bitmapData = stream.ToArray();
            }



            bitMap?.Recycle();

            bitMap?.Dispose();


            return bitmapData;
        }
     

        
        private static int getNeededRotation(string filepath)
        {
            var exif = new ExifInterface(filepath);
            // The tag is read as a raw integer, with -1 when absent, which falls to the default
            // case and gives 0.
            int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, -1);

            int neededRotation = 0;
            switch (orientation)
            {
                case 6:
                    neededRotation = 90;
                    break;

                case 3:
                    neededRotation = 180;
                    break;

                case 8:
                    neededRotation = 270;
                    break;

                default:
                    neededRotation = 0;
                    break;
            }
            exif.Dispose();

            return neededRotation;
        }
        public static byte[] GetPDFBytes(string path)
        {

            try
            {
                // Returns the file's bytes unchanged; any read error returns null instead.
                return System.IO.File.ReadAllBytes(path);
                
                
            }
            catch (System.Exception ex)
            {

            }
            return null;
        }
    }
}
