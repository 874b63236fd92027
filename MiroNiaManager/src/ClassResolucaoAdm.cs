using System.Drawing;

namespace MiroNiaManager
{
    /// <summary>
    /// Carries the screen bounds, consolidated size and crop settings from one screen to another;
    /// every member is a settable property, so nothing here checks that the sizes or crop position
    /// fit together.
    /// </summary>
    public class ClassResolucaoAdm
    {
        /// <summary>
        /// Caso true significa que o objeto veio do FrmOutraResolucaoAdm
        /// </summary>
        public bool origemForm { get; set; }
        /// <summary>
        /// Largura da primeira imagem
        /// </summary>
        public int boundScreenWidth { get; set; }
        /// <summary>
        /// Altura da primeira imagem
        /// </summary>
        public int boundScreenHeight { get; set; }
        /// <summary>
        /// Margem esquerda da primeira imagem
        /// </summary>
        public int boundScreenX { get; set; }
        /// <summary>
        /// Margem de cima da primeira imagem
        /// </summary>
        public int boundScreenY { get; set; }
        /// <summary>
        /// Largura da imagem consolidada
        /// </summary>
        public int boundPictureScreenWidth { get; set; }
        /// <summary>
        /// Altura da imagem consolidada
        /// </summary>
        public int boundPictureScreenHeight { get; set; }
        /// <summary>
        /// Imagem consolidada e ajustada a resoloção do projeto a ser implementado
        /// </summary>
        public Image image { get; set; }

        /// <summary>
        /// Byte form of the consolidated image, set apart from image; nothing keeps the two in
        /// step, so each must be assigned on its own.
        /// </summary>
        public byte[] imageByte { get; set; }

        /// <summary>
        /// Caso true ela foi corta para adaptar a resolução do projeto
        /// </summary>
        public bool crop { get; set; }
        /// <summary>
        /// Caso true significa que as imagens coladas devem permanecer na posição padrão (ao centro e sem redimensionamento)
        /// </summary>
        public bool igual { get; set; }
        /// <summary>
        /// Posição X de criada a area de corte
        /// </summary>
        public int cropX { get; set; }
        /// <summary>
        /// Posição Y de criada a area de corte
        /// </summary>
        public int cropY { get; set; }
    }
}
