/*
 * Pairs an image with a numeric id, a name and a date, so one object carries the picture and its
 * identifying data.
 */
using System;
using System.Drawing;

namespace MiroNiaManager
{
    public class ImageInfo
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public DateTime Data { get; set; }
        public Image Image { get; set; }

        public ImageInfo(int id, string nome, DateTime data, Image image)
        {
            Id = id;
            Nome = nome;
            Data = data;
            Image = image;
        }
        /// <summary>
        /// Gives e.g. "3 - foto - " followed by the date in the current culture's default format,
        /// and leaves the image out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1} - {2}", Id, Nome, Data);
        }
    }
}
